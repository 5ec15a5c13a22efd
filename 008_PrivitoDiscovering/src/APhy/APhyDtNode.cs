using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.Acmp;
using Privito.Communication.APhy;
using Privito.DeviceTree;
using Privito.DeviceTree.Dts;

namespace Privito.Discovering.APhy
{
    /// <summary>
    /// Base class to parse APhy device tree.
    /// </summary>
    public class APhyDtNodeBase : IDtNode
    {
        private IDtNode _node;

        /// <summary>
        /// Initializes a new instance of the <see cref="APhyDtNodeBase"/> class.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        public APhyDtNodeBase(IDtNode node)
        {
            _node = node;
            // Parse runs inside the base constructor, before derived constructors run, so
            // overrides must not depend on fields set in derived constructors.
            Parse(_node);
        }

        /// <summary>
        /// Parses the device tree node.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        protected virtual void Parse(IDtNode node)
        {
        }

        /// <summary>
        /// Gets the node's name.
        /// </summary>
        public string Name => _node.Name;

        /// <summary>
        /// Gets the parent of this node, null if it's the root node.
        /// </summary>
        public IDtNode Parent => _node.Parent;

        /// <summary>
        /// Gets all properties.
        /// </summary>
        public IEnumerable<IDtProperty> Properties => _node.Properties;

        /// <summary>
        /// Gets all child nodes.
        /// </summary>
        public IEnumerable<IDtNode> Nodes => _node.Nodes;
    }

    /// <summary>
    /// Represents APhy chip device tree node.
    /// </summary>
    public class APhyChipDtNode : APhyDtNodeBase
    {
        /// <summary>
        /// Gets the chip name.
        /// </summary>
        public Va70xxDeviceIdEnum Device { get; private set; }

        /// <summary>
        /// Gets the logical address.
        /// </summary>
        public byte LogicalAddress { get; private set; }

        /// <summary>
        /// Gets the physical address.
        /// </summary>
        public byte PhysicalAddress { get; private set; }

        /// <summary>
        /// Gets APhy ports.
        /// </summary>
        public APhyPortDtNode[] APhyPorts { get; private set; }

        /// <summary>
        /// Gets CSI ports.
        /// </summary>
        public CsiPortDtNode[] CsiPorts { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="APhyChipDtNode"/> class.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        public APhyChipDtNode(IDtNode node)
            : base(node)
        {
        }

        /// <summary>
        /// Parses the device tree node.
        /// </summary>
        /// <param name="chipNode">The device tree node.</param>
        protected override void Parse(IDtNode chipNode)
        {
            // The node name must have the form name@address; a name without '@' makes the parts[1]
            // lookup throw.
            var parts = chipNode.Name.Split(new[] { '@' }, System.StringSplitOptions.RemoveEmptyEntries);
            var name = parts[0];
            var address = parts[1];
            var configFileActivated = chipNode.Property("config-file")?.ValueAsString == "okay";

            if (name.StartsWith("va7044"))
            {
                name = "va7044";
            }
            else if (name.StartsWith("va7031"))
            {
                // The last two characters of the name are kept, so "va7031_2" stays "va7031_2" and
                // then parses case-insensitively to the matching enum member.
                name = $"va7031{name.Substring(name.Length - 2, 2)}";
            }

            Device = (name == "va7044") ? Va70xxDeviceIdEnum.Va7044_Id : (Va70xxDeviceIdEnum)System.Enum.Parse(typeof(Va70xxDeviceIdEnum), name, true);
            // The unit address is read as hex, so "va7044@5a" gives logical address 0x5A; values
            // above 0xFF throw.
            LogicalAddress = System.Convert.ToByte(address, 16);
            PhysicalAddress = Device.IsVa7044() ? LogicalAddress : (chipNode.Property("physical-i2c-addr")?.ValueAsByte ?? 0);  // Only Va7031 has 'physical-i2c-addr'
            // A chip without an "aphyports" child is not guarded here, so such a node needs that
            // child.
            APhyPorts = chipNode.Node("aphyports").Nodes(n => n.Name.StartsWith("aphyport@")).Select(x => new APhyPortDtNode(x)).ToArray();
            CsiPorts = new CsiPortDtNode[0];

            if (Device.IsVa7044())
            {
                // Only the 7044 has sink ports; when the node lacks csi-snk but config-file is
                // "okay", the built-in default with sinks 0 and 1 is used.
                var csisnk = chipNode.Node("csi-snk") ?? (configFileActivated ? DtDefaults.GetDefaultCsiSnkNode() : null);
                if (csisnk != null)
                {
                    CsiPorts = CsiPorts.Concat(csisnk.Nodes(n => n.Name.StartsWith("csisnk@")).Select(x => new CsiPortDtNode(x, PortSide.Sink))).ToArray();
                }
            }

            var csisrc = chipNode.Node("csi-src") ?? (configFileActivated ? DtDefaults.GetDefaultCsiSrcNode() : null);
            if (csisrc != null)
            {
                // The csi-src node itself is one source port, so a chip has at most one source
                // port.
                CsiPorts = CsiPorts.Concat(new[] { new CsiPortDtNode(csisrc, PortSide.Source) }).ToArray();
            }
        }

        /// <summary>
        /// Converts to <see cref="ChipInfo"/>.
        /// </summary>
        /// <param name="local">Set to true only if we're using acmp over local i2c.</param>
        public ChipInfo ToAcmpChipInfo(bool local)
        {
            var chipInfo = this.ToChipInfo();
            // Over local i2c both address fields take the physical address, because the logical
            // one applies only on the remote path.
            chipInfo.Address = local ? new AcmpNetworkAddress(PhysicalAddress, PhysicalAddress) : new AcmpNetworkAddress(LogicalAddress, PhysicalAddress);
            var family = MapToChipFamily(this.Device);
            chipInfo.Family = family;
            chipInfo.Type = family.DefaultChipType();
            return chipInfo;
        }

        /// <summary>
        /// Converts to <see cref="ChipInfo"/>.
        /// </summary>
        public ChipInfo ToChipInfo()
        {
            return new ChipInfo
            {
                APhyDeviceType = Device,
                Ports = APhyPorts.OrderBy(x => x.Id).Select(x => x.ToPortInfo()).Concat(CsiPorts.OrderBy(x => x.Id).ThenBy(x => x.PortSide).Select(x => x.ToPortInfo())).ToArray()
            };
        }

        private static ChipFamily MapToChipFamily(Va70xxDeviceIdEnum device)
        {
            switch (device)
            {
                case Va70xxDeviceIdEnum.Va7044_Id:
                    return ChipFamily.Va7044;
                case Va70xxDeviceIdEnum.Va7031_0_Id:
                case Va70xxDeviceIdEnum.Va7031_1_Id:
                case Va70xxDeviceIdEnum.Va7031_2_Id:
                case Va70xxDeviceIdEnum.Va7031_3_Id:
                    return ChipFamily.Va7031;
                default:
                    return ChipFamily.Unknown;
            }
        }
    }

    /// <summary>
    /// Represents APhy port DT node.
    /// </summary>
    public class APhyPortDtNode : APhyDtNodeBase
    {
        private List<AcmpAddress> _addresses = new List<AcmpAddress>();

        /// <summary>
        /// Gets the port ID.
        /// </summary>
        public ushort Id { get; private set; }

        /// <summary>
        /// Gets whether the port is enabled.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Gets this port's phandle.
        /// </summary>
        public uint Phandle { get; private set; }

        /// <summary>
        /// Gets the partner port's phandle.
        /// </summary>
        public uint PartnerPhandle { get; private set; }

        /// <summary>
        /// Gets I2C addresses.
        /// </summary>
        public AcmpAddress[] I2cAddresses => _addresses.ToArray();

        /// <summary>
        /// Initializes a new instance of the <see cref="APhyPortDtNode"/> class.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        public APhyPortDtNode(IDtNode node)
            : base(node)
        {
        }

        /// <summary>
        /// Parses the device tree node.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        protected override void Parse(IDtNode node)
        {
            // Missing reg, status or phandle properties make these reads throw; only the partner
            // and address table are optional.
            Id = node.Property("reg").ValueAsUShort;
            Enabled = node.Property("status").ValueAsString != "disabled";
            Phandle = node.Property("phandle").ValueAsUint;
            // Disabled ports always get partner 0; otherwise remote-peer-dev wins over
            // remote-peer, and 0 means none is set.
            PartnerPhandle = Enabled ? (node.Property("remote-peer-dev") ?? node.Property("remote-peer"))?.ValueAsUint ?? 0 : 0;

            var i2cAddressTable = node.Node("i2c-al")?.Property("i2c-addr-table")?.ValueAsBytes ?? new byte[0];
            // Each 8-byte entry holds a 32-bit address then a 32-bit mask, both cut to a byte; a
            // 20-byte table gives two entries and the trailing 4 bytes are ignored.
            for (int i = 8; i <= i2cAddressTable.Length; i += 8)
            {
                var addr = Common.Bytes.ByteConverter.ToUInt32(i2cAddressTable, i - 8);
                var mask = Common.Bytes.ByteConverter.ToUInt32(i2cAddressTable, i - 4);
                var address = new AcmpAddress((byte)addr, (byte)mask);
                _addresses.Add(address);
            }
        }

        /// <summary>
        /// Converts to <see cref="ChipPortInfo"/>.
        /// </summary>
        public ChipPortInfo ToPortInfo()
        {
            return new ChipPortInfo(Id, LinkType.Aphy)
            {
                Enabled = Enabled,
                Phandle = Phandle,
                PartnerPhandle = PartnerPhandle,
                AcmpAddressTable = I2cAddresses
            };
        }
    }

    /// <summary>
    /// Represents CSI port DT node.
    /// </summary>
    public class CsiPortDtNode : APhyDtNodeBase
    {
        /// <summary>
        /// Gets the port ID.
        /// </summary>
        public ushort Id { get; private set; }

        /// <summary>
        /// Gets the port side.
        /// </summary>
        public PortSide PortSide { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsiPortDtNode"/> class.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        /// <param name="side">The port side.</param>
        public CsiPortDtNode(IDtNode node, PortSide side) : base(node)
        {
            PortSide = side;
        }

        /// <summary>
        /// Parses the device tree node.
        /// </summary>
        /// <param name="node">The device tree node.</param>
        protected override void Parse(IDtNode node)
        {
            // A missing reg gives id 0, which the default csi-src node always hits because it has
            // no reg.
            Id = node.Property("reg")?.ValueAsUShort ?? 0;
        }

        /// <summary>
        /// Converts to <see cref="ChipPortInfo"/>.
        /// </summary>
        public ChipPortInfo ToPortInfo()
        {
            return new ChipPortInfo(Id, LinkType.Csi)
            {
                Side = PortSide
            };
        }
    }

    internal static class DtDefaults
    {
        public static IDtNode GetDefaultCsiSnkNode()
        {
            // Parsed anew on each call, so every chip gets its own default node.
            return Privito.DeviceTree.Dts.DtsParser.Parse2("/dts-v1/;\r\n/ {\r\n    csi-snk {\r\n        \r\n        csisnk@0 {\r\n            status = \"okay\";\r\n            reg = <0x0>;\r\n        };\r\n\r\n        csisnk@1 {\r\n            status = \"okay\";\r\n            reg = <0x1>;\r\n        };\r\n    };\r\n};").Root.Node("csi-snk");
        }

        public static IDtNode GetDefaultCsiSrcNode()
        {
            return Privito.DeviceTree.Dts.DtsParser.Parse2("/dts-v1/;\r\n/ {\r\n    csi-src {\r\n    };\r\n};").Root.Node("csi-src");
        }
    }
}
