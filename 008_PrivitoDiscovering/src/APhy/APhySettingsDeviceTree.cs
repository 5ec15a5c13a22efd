/*
 * Builds a device-tree document with one VA7044 node and up to four VA7031 nodes under a single
 * I2C node, then parses the formatted text into a DeviceTreeInfo exposed through Root. Init7044
 * has to run first, because each Init7031 call adds its port under the VA7044 node's "aphyports"
 * child. Each VA7031 is cross-linked to a VA7044 port: every side's remote-peer-dev holds the
 * other side's phandle. The parameterless constructor reads every address from DiscoveringOptions.
 */
using Privito.Communication.APhy;
using Privito.DeviceTree;
using Privito.DeviceTree.Dts;

namespace Privito.Discovering.APhy;

public class APhySettingsDeviceTree : IDeviceTree
{
    /// <summary>
    /// One constant serves both as the I2C node name and as the prefix of every __symbols__ path,
    /// so the two stay in step.
    /// </summary>
    private const string I2C_NODE = "i2c@c240000";
    private readonly DeviceTreeInfo _dt;

    public APhySettingsDeviceTree()
        : this(DiscoveringOptions.AcmpAddressVa7044,
               DiscoveringOptions.AcmpAddressVa7031_0, DiscoveringOptions.AcmpAddressVa7031_1, DiscoveringOptions.AcmpAddressVa7031_2, DiscoveringOptions.AcmpAddressVa7031_3,
               DiscoveringOptions.AcmpPhysicalAddressVa7031_0, DiscoveringOptions.AcmpPhysicalAddressVa7031_1, DiscoveringOptions.AcmpPhysicalAddressVa7031_2, DiscoveringOptions.AcmpPhysicalAddressVa7031_3)
    {
    }

    public APhySettingsDeviceTree(byte addressVa7044, byte? addressVa7031_0,
        byte? addressVa7031_1, byte? addressVa7031_2, byte? addressVa7031_3,
        byte? addressPhysicalVa7031_0, byte? addressPhysicalVa7031_1, byte? addressPhysicalVa7031_2, byte? addressPhysicalVa7031_3)
    {
        var doc = new DtsDocument();
        var root = doc.Root;
        var symbols = root.AddNode("__symbols__");
        var i2c = root.AddNode(I2C_NODE);
        var va7044 = Init7044(symbols, i2c, addressVa7044);
        // A null logical address skips that VA7031 entirely. A null physical address falls back to
        // the VA7044 address.
        if (addressVa7031_0 != null)
            Init7031(Va70xxDeviceIdEnum.Va7031_0, symbols, i2c, va7044, addressVa7031_0.Value, addressPhysicalVa7031_0 ?? addressVa7044);
        if (addressVa7031_1 != null)
            Init7031(Va70xxDeviceIdEnum.Va7031_1, symbols, i2c, va7044, addressVa7031_1.Value, addressPhysicalVa7031_1 ?? addressVa7044);
        if (addressVa7031_2 != null)
            Init7031(Va70xxDeviceIdEnum.Va7031_2, symbols, i2c, va7044, addressVa7031_2.Value, addressPhysicalVa7031_2 ?? addressVa7044);
        if (addressVa7031_3 != null)
            Init7031(Va70xxDeviceIdEnum.Va7031_3, symbols, i2c, va7044, addressVa7031_3.Value, addressPhysicalVa7031_3 ?? addressVa7044);
        // The tree is serialized and then parsed, so Root exposes the parsed form rather than the
        // DtsDocument being built.
        _dt = DtsParser.Parse2(doc.ToFormattedString());
    }

    private DtsNode Init7044(DtsNode symbols, DtsNode i2c, byte address)
    {
        // Addresses are formatted as two uppercase hex digits, for example 0x4A gives the path
        // "/i2c@c240000/va7044@4A".
        symbols.AddProperty("va7044", $"/{I2C_NODE}/va7044@{address:X2}");
        var va7044 = i2c.AddNode($"va7044@{address:X2}");
        // Left empty here; each Init7031 call adds an aphyport child to it.
        va7044.AddNode("aphyports");
        var csiSnk = va7044.AddNode("csi-snk");
        csiSnk.AddNode("csisnk@0")!.AddProperty("reg", 0u);
        csiSnk.AddNode("csisnk@1")!.AddProperty("reg", 1u);

        var csiSrc = va7044.AddNode("csi-src");
        return va7044;
    }

    private void Init7031(Va70xxDeviceIdEnum device, DtsNode symbols, DtsNode i2c, DtsNode va7044, byte logical, byte physical)
    {
        // Derives the port index from the enum name, for example Va7031_2 becomes "va7031_2" and
        // then 2. An enum name outside that pattern makes uint.Parse throw FormatException.
        var va7031 = device.ToString().ToLower();
        var logicalAddress = uint.Parse(va7031.Replace("va7031_", string.Empty));

        var phy = va7044.Node("aphyports")!.AddNode($"aphyport@{logicalAddress}");
        phy!.AddProperty("reg", logicalAddress);
        phy.AddProperty("status", "okay");
        // If (byte)device is 1, this VA7044-side port gets phandle 17 and remote-peer-dev 1, while
        // the VA7031-side port below gets phandle 1 and remote-peer-dev 17.
        phy.AddProperty("phandle", 16u + (byte)device);
        phy.AddProperty("remote-peer-dev", (uint)(byte)device);

        var alia = phy!.AddNode("i2c-al");
        // Stores the logical and physical addresses as a two-cell pair, in that order.
        alia.AddProperty("i2c-addr-table", new uint[] { logical, physical });

        symbols.AddProperty(va7031, $"/{I2C_NODE}/{va7031}@{logical:X2}");
        var n = i2c.AddNode($"{va7031}@{logical:X2}");
        n.AddProperty("physical-i2c-addr", (uint)physical);

        var p = n.AddNode("aphyports")!.AddNode("aphyport@0");
        p!.AddProperty("reg", 0u);
        p.AddProperty("status", "okay");
        p.AddProperty("phandle", (uint)(byte)device);
        p.AddProperty("remote-peer-dev", 16u + (byte)device);

        var csiSrc = n.AddNode("csi-src");
    }

    public IDtNode Root => _dt.Root;
}
