/*
 * Reads the one-byte pixel clock limit leaf and returns the raw byte without converting it to any
 * unit.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class PixelClockLimitLeaf : Leaf
    {
        public PixelClockLimitLeaf()
            : base(LeafAddresses.PixelClockLimit, 1)
        {
        }

        public byte Value
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
