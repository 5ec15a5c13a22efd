/*
 * Requests one port's configuration by passing the port number as the leaf parameter, then decodes
 * a three-byte reply made of an activity flag, a role and a link type.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class PortConfigurationLeaf : Leaf
    {
        public PortConfigurationLeaf()
            : base(LeafAddresses.PortConfiguration, 3)
        {
            // Port 0 is queried until Init selects another port.
            Init(0); // default behavior
        }

        public void Init(byte port)
        {
            Parameter = new[] { port };
        }

        public bool IsActive
        {
            get
            {
                CheckIsValid();
                return Data[0] != 0;
            }
        }

        public LinkRole PortRole
        {
            get
            {
                CheckIsValid();
                switch (Data[1])
                {
                    case 0:
                        return LinkRole.Master;
                    case 1:
                        return LinkRole.Slave;
                    default:
                        // Role bytes other than 0 and 1 give LinkRole.None.
                        return LinkRole.None;
                }
            }
        }

        public LinkType PortType
        {
            get
            {
                CheckIsValid();
                // Only 0 means copper; every nonzero byte is treated as fiber.
                return Data[2] == 0 ? LinkType.Copper : LinkType.Fiber;
            }
        }
    }
}
