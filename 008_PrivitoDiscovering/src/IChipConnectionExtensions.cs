/*
 * Provides extension helpers that classify a chip connection by family, remote status and port
 * protocol, and that reach the port name, the active transport and an ACMP transport handle. The
 * mixed-HIF1 checks build on each other: IsMixedHif1 is the base, the UART and I2C variants each
 * add a protocol, WithVcp narrows I2C to VA41630, and NoVcp is the base without WithVcp.
 */
namespace Privito.Discovering;

using System;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Acmp;

public static class IChipConnectionExtensions {

  /// <summary>
  /// Returns null when there is no port connection or no interface.
  /// </summary>
  public static string GetPortName(this IChipConnection chip) {
    return chip.PortConnection?.Interface?.Name;
  }

  public static ITransport GetActiveTransport(this IChipConnection chip) {
    return chip.PortConnection?.GetActiveTransport();
  }

  /// <summary>
  /// A missing port connection counts as ProtocolType.None for the HIF1 support check.
  /// </summary>
  public static bool IsMixedHif1(this IChipConnection chip) {
    return
      chip.IsRemote() &&
      chip.Family.In(ChipFamily.VA41630, ChipFamily.VA41620) &&
      (chip.PortConnection?.Protocol ?? ProtocolType.None).SupportsHif1();
  }

  public static bool IsMixedHif1Uart(this IChipConnection chip) {
    return
      IsMixedHif1(chip) &&
      chip.PortConnection?.Protocol == ProtocolType.PointToPoint;
  }

  public static bool IsMixedHif1I2c(this IChipConnection chip) {
    return
      IsMixedHif1(chip) &&
      chip.PortConnection?.Protocol == ProtocolType.I2c;
  }

  public static bool IsMixedHif1WithVcp(this IChipConnection chip) {
    return
      IsMixedHif1I2c(chip) &&
      chip.Family == ChipFamily.VA41630;
  }

  /// <summary>
  /// Example: a remote VA41620 over I2C, or a VA41630 over point-to-point, is mixed but not
  /// WithVcp, so the result is true.
  /// </summary>
  public static bool IsMixedHif1NoVcp(this IChipConnection chip) {
    return
      IsMixedHif1(chip) &&
      !IsMixedHif1WithVcp(chip);
  }

  public static bool IsAcmp(this IChipConnection chip) {
    return
      chip.PortConnection?.Protocol == ProtocolType.Acmp;
  }

  public static bool IsVa7044Acmp(this IChipConnection chip) {
    return chip.IsVa7044() && chip.IsAcmp();
  }

  /// <summary>
  /// These two take IChip and split VA7044 chips by whether their firmware reports the SW protocol.
  /// </summary>
  public static bool IsVa7044NotInSwProtocol(this IChip chip) {
    return chip.IsVa7044() && !chip.Firmware.IsSwProtocol;
  }

  public static bool IsVa7044InSwProtocol(this IChip chip) {
    return chip.IsVa7044() && chip.Firmware.IsSwProtocol;
  }

  /// <summary>
  /// Works only for an AcmpInterface. It casts Address to AcmpNetworkAddress and passes its logical
  /// and physical addresses, and any other interface type throws.
  /// </summary>
  public static IntPtr GetTransportHandle(this IChipConnection chip) {
    var @interface = chip.PortConnection.Interface;
    if (@interface is AcmpInterface acmp) {
      var address = (AcmpNetworkAddress)chip.Address;
      return acmp.GetTransportHandle(address.LogicalAddress, address.PhysicalAddress);
    } else {
      throw new Exception($"Can not get transport handle for interface of type {@interface}.");
    }
  }

  /// <summary>
  /// Only VA41620 from firmware 5.6.30 and VA41629 from 1.4.3, as judged by Version.IsGE, support
  /// fast verify; every other family returns false.
  /// </summary>
  public static bool SupportsFastVerify(this IChipConnection chip) {
    return chip.Family switch {
      ChipFamily.VA41620 => chip.Firmware.Version.IsGE(5, 6, 30),
      ChipFamily.VA41629 => chip.Firmware.Version.IsGE(1, 4, 3),
      _ => false
    };
  }

}
