using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Communication.APhy;
using Privito.DeviceTree;
using Privito.DeviceTree.Dts;

namespace Privito.Discovering.APhy
{
    /// <summary>
    /// Represents aphy device tree.
    /// </summary>
    public class APhyDeviceTree
    {
        /// <summary>
        /// Reset by Init and set only at the end of Load, so a Load that throws partway leaves the
        /// object unloaded and a later Load parses again.
        /// </summary>
        private bool _loaded;
        private IDeviceTree _dt;
        private DtsDocument _doc;

        /// <summary>
        /// Gets or sets sensor data.
        /// </summary>
        public Dictionary<byte, string> SensorsData { get; set; } = new Dictionary<byte, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="APhyDeviceTree"/> class.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="lazy">If true will not parse the device tre on initializing and will instead parse data only when is accessed for the first time.</param>
        public APhyDeviceTree(IDeviceTree dt, bool lazy = true)
        {
            Init(dt, lazy);
        }

        public APhyDeviceTree(IDeviceTree dt, byte? cluster, bool lazy)
        {
            Init(dt, cluster, lazy);
        }

        /// <summary>
        /// The A-PHY cluster the tree was loaded for; null when not known.
        /// </summary>
        public byte? Cluster { get; private set; }

        /// <summary>
        /// Gets whether the device tree was loaded or not.
        /// </summary>
        public bool IsLoaded => _loaded;

        /// <summary>
        /// Gets whether the device tree is settings-based or not.
        /// </summary>
        public bool IsSettingsBased => _dt is APhySettingsDeviceTree;

        /// <summary>
        /// Gets the host platform.
        /// </summary>
        public HostPlatform Platform { get; private set; }

        /// <summary>
        /// Gets Va7044 node.
        /// </summary>
        public APhyChipDtNode Va7044_Node { get; private set; }

        /// <summary>
        /// Gets $va7031_0 node.
        /// </summary>
        public APhyChipDtNode Va7031_0_Node { get; private set; }

        /// <summary>
        /// Gets $va7031_1 node.
        /// </summary>
        public APhyChipDtNode Va7031_1_Node { get; private set; }

        /// <summary>
        /// Gets $va7031_2 node.
        /// </summary>
        public APhyChipDtNode Va7031_2_Node { get; private set; }

        /// <summary>
        /// Gets $va7031_3 node.
        /// </summary>
        public APhyChipDtNode Va7031_3_Node { get; private set; }

        /// <summary>
        /// Gets i2c bus.
        /// </summary>
        public uint? I2cBus { get; private set; }

        /// <summary>
        /// Gets all chips.
        /// </summary>
        public IEnumerable<APhyChipDtNode> ChipNodes => new[] { Va7044_Node, Va7031_0_Node, Va7031_1_Node, Va7031_2_Node, Va7031_3_Node }.Where(x => x != null);

        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <param name="dt">The device tree.</param>
        /// <param name="lazy">If set the device tree won't be parsed immediately.</param>
        public void Init(IDeviceTree dt, bool lazy = true)
        {
            // Re-initialising drops the loaded state, but the old chip nodes, bus and document
            // stay until the next Load replaces them.
            _loaded = false;
            _dt = dt;
            if (!lazy)
            {
                Load();
            }
        }

        public void Init(IDeviceTree dt, byte? cluster, bool lazy = true)
        {
            Cluster = cluster;
            Init(dt, lazy);
        }

        /// <summary>
        /// Loads the tree for the cluster; a tree loaded for another cluster is parsed again.
        /// </summary>
        public void Load(byte? cluster)
        {
            if (cluster != Cluster)
            {
                Cluster = cluster;
                _loaded = false;
            }
            Load();
        }

        /// <summary>
        /// Parses the node.
        /// </summary>
        public void Load()
        {
            if (_loaded)
            {
                return;
            }

            // Nothing here calls Load on access, so with lazy set the properties stay null until a
            // caller calls Load.
            Platform = _dt.GetHostPlatform();

            // The 7044 node is required and throws when absent, while each 7031 is optional and
            // stays null when missing.
            var root = _dt.GetVa7044Node();
            var va7031_0 = _dt.FindVa70xxNode(Va70xxDeviceIdEnum.Va7031_0_Id);
            var va7031_1 = _dt.FindVa70xxNode(Va70xxDeviceIdEnum.Va7031_1_Id);
            var va7031_2 = _dt.FindVa70xxNode(Va70xxDeviceIdEnum.Va7031_2_Id);
            var va7031_3 = _dt.FindVa70xxNode(Va70xxDeviceIdEnum.Va7031_3_Id);

            Va7044_Node = new APhyChipDtNode(root);
            Va7031_0_Node = va7031_0 == null ? null : new APhyChipDtNode(va7031_0);
            Va7031_1_Node = va7031_1 == null ? null : new APhyChipDtNode(va7031_1);
            Va7031_2_Node = va7031_2 == null ? null : new APhyChipDtNode(va7031_2);
            Va7031_3_Node = va7031_3 == null ? null : new APhyChipDtNode(va7031_3);
            // I2cBus is never cleared here, so a reload whose aliases no longer match keeps the
            // bus found by the previous load.
            LoadI2cBus(root);

            // The document is built after all chip nodes are set, because CreateDts copies from
            // them.
            _doc = CreateDts();

            _loaded = true;
        }

        private void LoadI2cBus(IDtNode va7044)
        {
            var aliases = _dt.Root.Node("aliases");
            if (aliases == null)
            {
                return;
            }

            foreach (var x in aliases.Properties)
            {
                // Matches an alias like "i2c3" whose value equals the full path of the 7044's
                // parent bus node, giving bus 3; an alias whose suffix is not a number is skipped.
                if (x.Name.StartsWith("i2c") && uint.TryParse(x.Name.Replace("i2c", string.Empty), out uint i2cId) && x.ValueAsString == va7044.Parent.FullPath())
                {
                    I2cBus = i2cId;
                    return;
                }
            }
        }

        private DtsDocument CreateDts()
        {
            var doc = new DtsDocument();
            // Chips are copied in fixed order, 7044 first, then 7031_0 through 7031_3, so the
            // exported text keeps a stable layout.
            foreach (var node in new[] { Va7044_Node, Va7031_0_Node, Va7031_1_Node, Va7031_2_Node, Va7031_3_Node }.Where(x => x != null))
            {
                CopyNodeRecursive(doc.Root, node);
            }
            return doc;
        }

        private void CopyNodeRecursive(DtsNode parent, IDtNode source)
        {
            var node = parent.AddNode(source.Name);
            foreach (var x in source.Properties)
            {
                // Each property is classified in turn: string first, then 32-bit cells, and
                // anything else is written as a hex string, so no value is dropped.
                if (x.LooksLikeString())
                {
                    node.AddProperty(x.Name, x.ValueAsString);
                }
                else if (x.LooksLikeUints())
                {
                    var vals = Common.Bytes.ByteConverter.ToUInt32Array(x.ValueAsBytes);
                    node.AddProperty(x.Name, vals);
                }
                else
                {
                    node.AddProperty(x.Name, x.ValueAsBytes.ToHex());
                }
            }
            foreach (var x in source.Nodes)
            {
                CopyNodeRecursive(node, x);
            }
        }

        /// <summary>
        /// Gets the specified chip node.
        /// </summary>
        /// <param name="device">The device ID.</param>
        public APhyChipDtNode GetChipNode(Va70xxDeviceIdEnum device) => FindChipNode(device) ?? throw new System.Exception($"There is no device {device} in device tree.");

        /// <summary>
        /// Finds the specified chip node.
        /// </summary>
        /// <param name="device">The device ID.</param>
        public APhyChipDtNode FindChipNode(Va70xxDeviceIdEnum device) => ChipNodes.SingleOrDefault(x => x.Device == device);

        /// <summary>
        /// Gets 7031 <see cref="Va70xxDeviceIdEnum"/> by its phandle from the 7044.
        /// </summary>
        /// <param name="phandle">The va7031 device phandle.</param>
        public Va70xxDeviceIdEnum GetVa7031DeviceTypeByPortHandle(uint phandle)
        {
            if (!TryGetVa7031DeviceTypeByPortHandle(phandle, out var deviceId)) throw new System.Exception($"Could not find va7031_x device by aphy port phandle {phandle:X}.");
            return deviceId;
        }

        /// <summary>
        /// Gets 7031 <see cref="Va70xxDeviceIdEnum"/> by its phandle from the 7044.
        /// </summary>
        /// <param name="phandle">The va7031 device phandle.</param>
        /// <param name="device">The va7031 device type.</param>
        public bool TryGetVa7031DeviceTypeByPortHandle(uint phandle, out Va70xxDeviceIdEnum device)
        {
            // Va7044_Id is a placeholder on failure; callers must check the return value rather
            // than this output.
            device = Va70xxDeviceIdEnum.Va7044_Id;

            foreach (var id in new[] { Va70xxDeviceIdEnum.Va7031_0_Id, Va70xxDeviceIdEnum.Va7031_1_Id, Va70xxDeviceIdEnum.Va7031_2_Id, Va70xxDeviceIdEnum.Va7031_3_Id })
            {
                var chip = FindChipNode(id);
                // Only the first aphy port of each 7031 is compared, and a 7031 with no ports
                // makes the index throw.
                if (chip != null && new APhyChipDtNode(chip).APhyPorts[0].Phandle == phandle)
                {
                    device = id;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the portId of the 7044 port that is connected to the 7031 by its type.
        /// </summary>
        /// <param name="device">The va7031 device type.</param>
        /// <param name="portId">The 7044 port ID.</param>
        public bool TryGetVa7044PortIdByVa7031(Va70xxDeviceIdEnum device, out byte portId)
        {
            portId = 0;

            // Throws when no 7044 node is loaded; a 7044 port whose partner is not a 7031 first
            // port is skipped.
            foreach (var va7044Port in GetChipNode(Va70xxDeviceIdEnum.Va7044_Id).APhyPorts)
            {
                if (TryGetVa7031DeviceTypeByPortHandle(va7044Port.PartnerPhandle, out var dev) && dev == device)
                {
                    portId = (byte)va7044Port.Id;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formats the device tree as a string.
        /// </summary>
        public string ToFormattedString()
        {
            // Returns null until Load has run, since the document is only built there.
            return _doc?.ToFormattedString();
        }
    }
}
