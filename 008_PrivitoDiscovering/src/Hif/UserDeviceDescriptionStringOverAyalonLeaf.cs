/*
 * Reads the same description address as the plain description leaf, but with a default size of 227
 * instead of 255. The text is still decoded by DescriptionHelper.GetString.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UserDeviceDescriptionStringOverAyalonLeaf : Leaf
    {
        public UserDeviceDescriptionStringOverAyalonLeaf()
            : base(LeafAddresses.UserDeviceDescriptionString, 227)
        { }

        protected override bool IsDynamicSize
        {
            get { return true; }
        }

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
