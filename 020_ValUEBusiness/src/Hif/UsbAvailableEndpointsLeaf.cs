/*
 * Decodes the four-byte USB endpoints leaf by reading each count from the end of Data:
 * FsLsInEndpoints is Data[3], FsLsOutEndpoints is Data[2], HsInEndpoints is Data[1] and
 * HsOutEndpoints is Data[0].
 */
using System.Linq;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class UsbAvailableEndpointsLeaf : Leaf
    {
        public UsbAvailableEndpointsLeaf()
            : base(LeafAddresses.UsbAvailableEndpoints, 4)
        {
        }

        public byte FsLsInEndpoints
        {
            get
            {
                CheckIsValid();

                // LINQ Reverse yields a reversed sequence without changing Data, so each getter
                // walks the bytes afresh.
                return Data.Reverse().ElementAt(0);
            }
        }

        public byte FsLsOutEndpoints
        {
            get
            {
                CheckIsValid();

                return Data.Reverse().ElementAt(1);
            }
        }

        public byte HsInEndpoints
        {
            get
            {
                CheckIsValid();

                return Data.Reverse().ElementAt(2);
            }
        }

        public byte HsOutEndpoints
        {
            get
            {
                CheckIsValid();

                return Data.Reverse().ElementAt(3);
            }
        }
    }
}
