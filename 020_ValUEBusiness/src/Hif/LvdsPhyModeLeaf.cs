/*
 * Decodes the one-byte LVDS PHY mode leaf into an LvdsPhyMode value.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LvdsPhyModeLeaf : Leaf
    {
        public LvdsPhyModeLeaf()
            : base(LeafAddresses.LdvsPhyMode, 1)
        {
        }

        public LvdsPhyMode Mode
        {
            get
            {
                CheckIsValid();

                // 0x00, 0x01 and 0x02 map to Single, Dual and Twin; every other byte gives
                // NotAvailable, so an unknown mode never throws here.
                switch (Data[0])
                {
                    case 0x00:
                        return LvdsPhyMode.Single;
                    case 0x01:
                        return LvdsPhyMode.Dual;
                    case 0x02:
                        return LvdsPhyMode.Twin;
                    default:
                        return LvdsPhyMode.NotAvailable;
                }
            }
        }
    }
}
