/*
 * Holds the units found on one discovered chain, together with the DDM address, its MAC and the
 * local address.
 */
namespace Privito.Discovering;

using System;
using System.Linq;
using Privito.Communication;

public class ChainInfo {

  public UnitInfo[] Units { get; private set; }
  public VcpNetworkAddress? DdmAddress { get; }
  public MacAddress DdmMac { get; set; }
  public VcpNetworkAddress? LocalAddress { get; }

  public LinkInfo[] Links { get; set; }

  public ChainInfo(UnitInfo[] units, VcpNetworkAddress? ddm, VcpNetworkAddress? local) {
    // A null or empty unit list is rejected, and the exception message is the parameter name.
    if (units == null || units.Length == 0) {
      throw new ArgumentException(nameof(units));
    }

    // Copies the array, so later changes to the caller's array do not reach Units.
    Units = units.ToArray();
    DdmAddress = ddm;
    // DdmMac is MacAddress.Empty when no DDM address is given.
    DdmMac = DdmAddress?.Mac ?? MacAddress.Empty;
    LocalAddress = local;
  }

  /// <summary>
  /// Example: one unit with one chip gives false, and one unit with two chips gives true.
  /// </summary>
  public bool IsFullyDetected => Units.Length > 1 || (Units.Length == 1 && Units[0]!.Chips.Length > 1);

}
