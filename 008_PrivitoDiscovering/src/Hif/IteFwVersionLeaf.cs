/*
 * Passes the whole leaf payload to IteFirmwareInfo once the leaf checks valid; the actual parsing
 * happens there.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class IteFwVersionLeaf : Leaf
    {
        public IteFwVersionLeaf()
            : base(LeafAddresses.IteFwVersion, 16)
        {
        }

        public IteFirmwareInfo ParseFirmware()
        {
            CheckIsValid();
            return new IteFirmwareInfo(Data);
        }
    }
}
