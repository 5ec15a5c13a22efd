/*
 * Describes a network as its units and links, a DDM address and MAC, the local address, and driver
 * and app versions that are set through properties. Every convenience constructor leads into the
 * five-argument one. That constructor validates the units, takes Topology from the unit count and
 * Addressing from the first unit, and copies both arrays. Chip-based constructors wrap each chip
 * in its own UnitInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using Privito.Common;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class NetworkInfo
    {
        /// <summary>
        /// Built with the parameterless constructor, so it skips validation, has no units or links,
        /// and IsEmpty is true.
        /// </summary>
        public static readonly NetworkInfo Empty = new NetworkInfo();

        public TopologyType Topology { get; }
        public AddressingType Addressing { get; }
        public VcpNetworkAddress DdmAddress { get; set; }
        public MacAddress DdmMac { get; set; }
        public NetworkAddress LocalAddress { get; set; }
        public ProtocolType Protocol { get; set; }

        public APhyAppVersion APhyVa7044AppVersion { get; set; } = APhyAppVersion.Empty;
        public string APhyVa7044DriverVersion { get; set; }
        public string APhyVa7044DriverLibVersion { get; set; }
        public APhyAppVersion APhyVa7031AppVersion { get; set; } = APhyAppVersion.Empty;
        public string APhyVa7031DriverVersion { get; set; }
        public string APhyVa7031DriverLibVersion { get; set; }

        public UnitInfo[] Units { get; } = new UnitInfo[0];
        public LinkInfo[] Links { get; } = new LinkInfo[0];
        
        public NetworkInfo()
        { }

        public NetworkInfo(NetworkAddress address, ChipType type, FirmwareInfo firmware)
            : this(new ChipInfo(address, type, firmware))
        { }

        public NetworkInfo(NetworkAddress address, ChipType type, ChipSide side, FirmwareInfo firmware)
            : this(new ChipInfo(address, type, side, firmware))
        { }

        /// <summary>
        /// No DDM address is given, so DdmMac becomes MacAddress.Empty and the local address is the
        /// chip's own address.
        /// </summary>
        public NetworkInfo(ChipInfo chip)
            : this(null, chip.Address, new UnitInfo(chip))
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, ChipInfo chip1, ChipInfo chip2)
            : this(ddm, local, new UnitInfo[] { new UnitInfo(chip1), new UnitInfo(chip2) })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, ChipInfo chip1, ChipInfo chip2, LinkInfo link)
            : this(ddm, local, new UnitInfo[] { new UnitInfo(chip1), new UnitInfo(chip2) }, new LinkInfo[] { link })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, ChipInfo chip1, ChipInfo chip2, LinkInfo[] links)
            : this(ddm, local, new UnitInfo[] { new UnitInfo(chip1), new UnitInfo(chip2) }, links)
        { }

        public NetworkInfo(UnitInfo unit)
            : this(null, unit.Address, new UnitInfo[] { unit })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo unit)
            : this(ddm, local, new UnitInfo[] { unit })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo unit1, UnitInfo unit2)
            : this(ddm, local, new UnitInfo[] { unit1, unit2 })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo unit1, UnitInfo unit2, LinkInfo link)
            : this(ddm, local, new UnitInfo[] { unit1, unit2 }, new LinkInfo[] { link })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo unit1, UnitInfo unit2, UnitInfo unit3)
            : this(ddm, local, new UnitInfo[] { unit1, unit2, unit3 })
        { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo unit1, UnitInfo unit2, UnitInfo unit3, UnitInfo unit4)
            : this(ddm, local, new UnitInfo[] { unit1, unit2, unit3, unit4 })
        { }

        /// <summary>
        /// Takes the DDM MAC directly from the chain instead of from its DDM address, and casts the
        /// chain's local address to NetworkAddress.
        /// </summary>
        public NetworkInfo(ChainInfo chain)
            : this(chain.DdmAddress, chain.DdmMac, (NetworkAddress)chain.LocalAddress, chain.Units, chain.Links) { }

        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo[] units)
            : this(ddm, local, units, new LinkInfo[] { }) { }

        /// <summary>
        /// The MAC comes from the DDM address, or is MacAddress.Empty when ddm is null.
        /// </summary>
        public NetworkInfo(VcpNetworkAddress ddm, NetworkAddress local, UnitInfo[] units, LinkInfo[] links)
            : this(ddm, ddm?.Mac ?? MacAddress.Empty, local, units, links) { }
        
        public NetworkInfo(VcpNetworkAddress ddm, MacAddress ddmmac, NetworkAddress local, UnitInfo[] units, LinkInfo[] links)
        {
            // Validation must run first, because the next lines read units[0] and so need a
            // non-null, non-empty array.
            ValidateUnits(units);

            Topology = DetectTopologyType(units);
            // The first unit can stand for all of them because validation rejects units whose
            // addresses have different runtime types.
            Addressing = units[0].Address.Type;
            // ToArray copies the arrays, so later changes to the caller's arrays do not reach this
            // instance, although the unit and link objects are shared. A null links array throws
            // here.
            Units = units.ToArray();
            Links = links.ToArray();
            DdmAddress = ddm;
            DdmMac = ddmmac;
            LocalAddress = local;
        }



        private void ValidateUnits(UnitInfo[] units)
        {
            if (units == null)
                throw new ArgumentNullException("units");

            if (units.Length == 0)
                throw new ArgumentException("Array is empty.", "units");

            // Groups units by the runtime type of their address, so two kinds of address among the
            // units make this throw.
            if (units.GroupBy(x => x.Address.GetType()).Count() > 1)
                throw new ArgumentException("Units with same AddressingType expected.", "units");
        }

        /// <summary>
        /// Maps the unit count to a topology: one unit is SingleUnit, two are BasicTopology, and
        /// three or more are Network.
        /// </summary>
        private TopologyType DetectTopologyType(UnitInfo[] units)
        {
            if (units.Length == 0)
                return TopologyType.Empty;
            if (units.Length == 1)
                return TopologyType.SingleUnit;
            if (units.Length == 2)
                return TopologyType.BasicTopology;

            return TopologyType.Network;
        }

        /// <summary>
        /// Each read builds a new array, in unit order.
        /// </summary>
        public IEnumerable<NetworkAddress> Addresses { get { return Units.Select(x => x.Address).ToArray(); } }

        /// <summary>
        /// Flattens the chips unit by unit, keeping each unit's chip order, into a new array on
        /// every read.
        /// </summary>
        public IEnumerable<ChipInfo> Chips { get { return Units.SelectMany(x => x.Chips).ToArray(); } }

        public bool IsEmpty { get { return this.Units.Length == 0; } }
    }
}
