/*
 * Reads a leaf's first data byte as a DeviceManagementType after the base validity check, casting
 * it directly so any byte value passes unchecked.
 */
namespace Privito.Discovering
{
    using Privito.Abstractions;
    using Privito.Discovering.Hif;

    public class DeviceManagementTypeLeaf : Leaf
    {
        public DeviceManagementTypeLeaf()
            : base(LeafAddresses.DeviceManagementType, 0x01)
        {
        }

        public DeviceManagementType DeviceManagementType
        {
            get
            {
                this.CheckIsValid();
                return (DeviceManagementType)this.Data[0];
            }
        }
    }
}
