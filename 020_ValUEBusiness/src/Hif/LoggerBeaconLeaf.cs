/*
 * Writes a leaf at the logger beacon address whose payload is the single count byte set by Init.
 */
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class LoggerBeaconLeaf : Leaf
    {
        public LoggerBeaconLeaf()
            : base(LeafAddresses.LoggerBeacon)
        {
        }

        public void Init(byte count)
        {
            Data = new byte[] { count };
        }
    }
}
