/*
 * Reads the device description string, up to 255 bytes with a variable size, and decodes it
 * through DescriptionHelper after validation.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class DeviceDescriptionStringLeaf : Leaf
    {
        public DeviceDescriptionStringLeaf()
            : base(LeafAddresses.DeviceDescriptionString, 255)
        {
        }

        protected override bool IsDynamicSize => true;

        public string Value
        {
            get
            {
                CheckIsValid();
                return DescriptionHelper.GetString(Data);
            }
        }
    }
}
