/*
 * Decodes a two-byte LVDS active lanes leaf into a lane mode; the subclasses supply only the
 * address.
 */
using Privito.Common.Bytes;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public abstract class LvdsActiveLanesLeaf : Leaf
    {
        public LvdsActiveLanesLeaf(LeafAddress adress)
            : base(adress, 2)
        {
        }

        public LvdsLanesMode LanesMode
        {
            get
            {
                CheckIsValid();

                // Each known value has high byte 0x01 and a low byte with four, five, six or eight
                // set bits; for example, 0x013F has low byte 0x3F with six bits. Any other value
                // maps to NotAvailable rather than throwing.
                switch (ByteConverter.ToInt16(Data))
                {
                    case 0x010F:
                        return LvdsLanesMode.Four;
                    case 0x011F:
                        return LvdsLanesMode.Five;
                    case 0x013F:
                        return LvdsLanesMode.Six;
                    case 0x01FF:
                        return LvdsLanesMode.Eight;
                    default:
                        return LvdsLanesMode.NotAvailable;
                }
            }
        }
    }
}
