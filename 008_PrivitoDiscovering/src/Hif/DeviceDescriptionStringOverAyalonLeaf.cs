/*
 * Reads the same device description address as DeviceDescriptionStringLeaf, but with a variable
 * size capped at 227 bytes, and decodes it through DescriptionHelper.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class DeviceDescriptionStringOverAyalonLeaf : Leaf
    {
        public DeviceDescriptionStringOverAyalonLeaf()
            : base(LeafAddresses.DeviceDescriptionString, 227)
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
