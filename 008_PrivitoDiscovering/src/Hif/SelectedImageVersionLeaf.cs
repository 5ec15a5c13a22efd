/*
 * Deserializes the 8-byte reply into a new DanFirmwareInfo each time ImageFirmware is read, after
 * the validity check.
 */
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SelectedImageVersionLeaf : Leaf
    {
        public SelectedImageVersionLeaf()
            : base((LeafAddress)LeafAddresses.SelectedImageVersion, 8)
        {
        }

        public DanFirmwareInfo ImageFirmware
        {
            get
            {
                CheckIsValid();
                var firmware = new DanFirmwareInfo();
                firmware.Deserialize(Data);
                return firmware;
            }
        }
    }
}
