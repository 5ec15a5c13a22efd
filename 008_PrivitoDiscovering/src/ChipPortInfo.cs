/*
 * Describes one port of a chip: its id, link type, side and enabled flag, the external devices and
 * groups, handles and an ACMP address table. Constructors chain to the four-argument one, using
 * default(PortSide) and enabled = true where these are not given.
 */
namespace Privito.Discovering;

using Privito.Abstractions;
using Privito.Communication.Acmp;

public class ChipPortInfo {

  public ushort Id { get; set; }
  public LinkType Type { get; set; }
  public bool Enabled { get; set; } = true;
  public PortSide Side { get; set; }
  /// <summary>
  /// The lists start empty rather than null, so readers can enumerate them on any new port.
  /// </summary>
  public ushort[] ExternalDevices { get; set; } = new ushort[0];
  public uint[] ExternalTGroups { get; set; } = new uint[0];
  public uint Phandle { get; set; }
  public uint PartnerPhandle { get; set; }
  public AcmpAddress[] AcmpAddressTable { get; set; } = new AcmpAddress[0];

  public ChipPortInfo(ushort id, LinkType type)
    : this(id, type, true) {
  }

  public ChipPortInfo(ushort id, LinkType type, PortSide side)
    : this(id, type, side, true) {
  }

  public ChipPortInfo(ushort id, LinkType type, bool enabled)
    : this(id, type, default(PortSide), enabled) {
  }

  public ChipPortInfo(ushort id, LinkType type, PortSide side, bool enabled) {
    Id = id;
    Type = type;
    Side = side;
    Enabled = enabled;
  }

}
