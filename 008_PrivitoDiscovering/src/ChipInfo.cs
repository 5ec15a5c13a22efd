/*
 * Holds a mutable description of one discovered chip: its address, family, type, firmware, ports,
 * partners and APhy state, also exposed through IChip. Every constructor except the parameterless
 * one funnels into the six-argument one. Where the overload does not supply them, the family comes
 * from type.GetFamily(), the side from default(ChipSide) and the firmware from
 * FirmwareInfo.Create. IChip is implemented explicitly, and some of its members return fixed
 * values rather than stored state.
 */
namespace Privito.Discovering;

using System.Linq;
using Privito.Abstractions;
using Privito.Communication.APhy;

public class ChipInfo : IChip {

  /// <summary>
  /// Only the parameterless constructor keeps this FirmwareInfo.Empty default; the others assign a
  /// firmware.
  /// </summary>
  public IFirmware Firmware { get; set; } = FirmwareInfo.Empty;

  /// <summary>
  /// Both arrays start empty, so the port queries below return false on a fresh instance.
  /// </summary>
  public ChipPortInfo[] Ports { get; set; } = new ChipPortInfo[0];
  public TGroupInfo[] TGroups { get; set; } = new TGroupInfo[0];

  public ChipInfo() {
  }

  /// <summary>
  /// Uses default(ChipType), so the family is whatever GetFamily returns for that default.
  /// </summary>
  public ChipInfo(NetworkAddress address)
    : this(address, default(ChipType)) {
  }

  public ChipInfo(NetworkAddress address, ChipType type)
    : this(address, false, type.GetFamily(), type, default(ChipSide), FirmwareInfo.Create(type.GetFamily())) {
  }

  public ChipInfo(NetworkAddress address, ChipType type, FirmwareInfo firmware)
    : this(address, false, type.GetFamily(), type, default(ChipSide), firmware) {
  }

  /// <summary>
  /// Revision is set after the chained constructor runs; the other overloads leave it at 0.
  /// </summary>
  public ChipInfo(NetworkAddress address, ChipType type, byte revision, FirmwareInfo firmware)
    : this(address, false, type.GetFamily(), type, default(ChipSide), firmware) {
    Revision = revision;
  }

  public ChipInfo(NetworkAddress address, ChipType type, ChipSide side)
    : this(address, false, type.GetFamily(), type, side, FirmwareInfo.Create(type.GetFamily())) {
  }

  public ChipInfo(NetworkAddress address, ChipType type, ChipSide side, FirmwareInfo firmware)
    : this(address, false, type.GetFamily(), type, side, firmware) {
  }

  public ChipInfo(NetworkAddress address, ChipFamily family, ChipType type)
    : this(address, false, family, type, default(ChipSide), FirmwareInfo.Create(family)) {
  }

  public ChipInfo(NetworkAddress address, ChipFamily family, ChipType type, FirmwareInfo firmware)
    : this(address, false, family, type, default(ChipSide), firmware) {
  }

  public ChipInfo(NetworkAddress address, ChipFamily family, ChipType type, ChipSide side, FirmwareInfo firmware)
    : this(address, false, family, type, side, firmware) {
  }

  /// <summary>
  /// These overloads and the full one are the only constructors that can set IsLocal to true.
  /// </summary>
  public ChipInfo(NetworkAddress address, bool isLocal, ChipType type, FirmwareInfo firmware)
    : this(address, isLocal, type.GetFamily(), type, default(ChipSide), firmware) {
  }

  public ChipInfo(NetworkAddress address, bool isLocal, ChipType type, ChipSide side, FirmwareInfo firmware)
    : this(address, isLocal, type.GetFamily(), type, side, firmware) {
  }

  /// <summary>
  /// Revision, UniqueId, Gender, the APhy states and the partners are not set here and keep their
  /// defaults until assigned.
  /// </summary>
  public ChipInfo(NetworkAddress address, bool isLocal, ChipFamily family, ChipType type, ChipSide side, FirmwareInfo firmware) {
    Address = address;
    IsLocal = isLocal;
    Family = family;
    Type = type;
    Side = side;
    Firmware = firmware;
  }

  public NetworkAddress Address { get; set; }
  public bool IsLocal { get; set; }
  public ChipFamily Family { get; set; }
  public ChipType Type { get; set; }
  public byte Revision { get; set; }
  public ChipSide Side { get; set; }
  public ChipIdentity? UniqueId { get; set; }
  public ChipGender Gender { get; set; }
  public Va70xxDeviceIdEnum APhyDeviceType { get; set; }
  public DeviceStateEnum APhyDeviceState { get; set; }
  public HostStateEnum APhyHostState { get; set; }
  public HostStateEnum APhyHostDeviceState { get; set; }
  /// <summary>
  /// APhyApp starts as APhyAppInfo.Empty and SpiCsMode as ALWAYS_DRIVEN for every constructor.
  /// </summary>
  public IAPhyApp APhyApp { get; set; } = APhyAppInfo.Empty;
  public SpiCsModeEnum SpiCsMode { get; set; } = SpiCsModeEnum.ALWAYS_DRIVEN;
  public ChipInfo? HdbtPartner { get; set; }
  public ChipInfo? APhyPartner { get; set; }
  public ushort? APhyPartnerPortId { get; set; }

  /// <summary>
  /// HdbtExists ignores the Enabled flag, while HdbtEnabled needs at least one HDBT port that is
  /// enabled.
  /// </summary>
  public bool HdbtExists => Ports.Any(x => x.Type == LinkType.Hdbt);
  public bool HdiExists => Ports.Any(x => x.Type == LinkType.Hdi);
  public bool HdbtEnabled => Ports.Any(x => x.Type == LinkType.Hdbt && x.Enabled);

  public ChipInfo? Parent { get; set; }
  /// <summary>
  /// A chip counts as top level when no parent chip has been assigned.
  /// </summary>
  public bool IsTopLevel => Parent == null;
  public bool LocalMonitoringEnabled { get; set; }

  /// <summary>
  /// The firmware resolves its sub-family from Type first, and the resulting family is then copied
  /// back. Reversing these steps would leave Family with the pre-resolution value.
  /// </summary>
  public void ResolveSubProductFamily() {
    this.Firmware.ResolveSubProductFamily(Type);
    Family = this.Firmware.Family;
  }

  #region IChip

  /// <summary>
  /// Through IChip, Name and FullName are empty strings, both USB modes are NA and Flash is null.
  /// Callers using the interface therefore get no names, USB modes or flash data from this class.
  /// </summary>
  string IChip.Name => "";
  string IChip.FullName => "";
  NetworkAddress IChip.Address => Address;
  bool IChip.IsLocal => IsLocal;
  ChipFamily IChip.Family => Family;
  ChipType IChip.Type => Type;
  byte IChip.Revision => Revision;
  ChipSide IChip.Side => Side;
  IFirmware IChip.Firmware => Firmware;
  ChipIdentity? IChip.UniqueId => UniqueId;
  UsbMode IChip.Usb2Mode => UsbMode.NA;
  UsbMode IChip.Usb3Mode => UsbMode.NA;
  IFlash IChip.Flash => null!;
  IChip? IChip.HdbtPartner => HdbtPartner;
  IChip? IChip.APhyPartner => APhyPartner;
  ushort? IChip.APhyPartnerPortId => APhyPartnerPortId;

  #endregion

}
