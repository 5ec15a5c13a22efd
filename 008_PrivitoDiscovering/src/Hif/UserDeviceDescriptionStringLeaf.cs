/*
 * Reads the user device description text from a dynamic-size leaf with a default size of 255
 * bytes. DescriptionHelper.GetString converts Data to the string on every access.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UserDeviceDescriptionStringLeaf : Leaf
    {
        public UserDeviceDescriptionStringLeaf()
            : base(LeafAddresses.UserDeviceDescriptionString, 255)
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
