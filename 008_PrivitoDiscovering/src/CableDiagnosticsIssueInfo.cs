/*
 * Describes one cable-diagnostics finding: its kind, its distance, a display text and a critical
 * flag, built from either of two enum types. Each constructor keeps the raw enum and derives
 * Description and IsCritical through the matching static overload, so all texts and criticality
 * rules live in the static methods.
 */
namespace Privito.Discovering;

using System;
using CommAPhy = Privito.Communication.APhy;

public class CableDiagnosticsIssueInfo {

  /// <summary>
  /// Typed as object because it holds whichever of the two enums the instance was built from.
  /// </summary>
  private object _type;

  public float Distance { get; }
  public string Description { get; }
  public bool IsCritical { get; }

  public CableDiagnosticsIssueInfo(CableDiagnosticsIssueType type, float distance) {
    _type = type;
    Distance = distance;
    Description = GetDescription(type);
    IsCritical = IsCriticalType(type);
  }

  public CableDiagnosticsIssueInfo(CommAPhy.DetectionTypeEnum type, float distance) {
    _type = type;
    Distance = distance;
    Description = GetDescription(type);
    IsCritical = IsCriticalType(type);
  }

  /// <summary>
  /// Any value outside the six listed members, such as an integer cast to the enum, throws.
  /// Construction therefore fails on an unknown issue kind.
  /// </summary>
  public static string GetDescription(CableDiagnosticsIssueType type) {
    return type switch {
      CableDiagnosticsIssueType.LowImpedance => "Low Impedance",
      CableDiagnosticsIssueType.HighImpedance => "High Impedance",
      CableDiagnosticsIssueType.SingleWireShort => "Single Wire Short to GND or PWR",
      CableDiagnosticsIssueType.SingleWireOpen => "Single Wire Open",
      CableDiagnosticsIssueType.DifferentialPairShort => "Differential Pair Short",
      CableDiagnosticsIssueType.DifferentialPairOpen => "Differential Pair Open",
      _ => throw new Exception($"Unexpected ${nameof(CableDiagnosticsIssueType)} enum member: {type}."),
    };
  }

  /// <summary>
  /// Undefined and PresentButInvalid fall back to the member name as their text, and any other
  /// unlisted value throws.
  /// </summary>
  public static string GetDescription(CommAPhy.DetectionTypeEnum type) {
    return type switch {
      CommAPhy.DetectionTypeEnum.HighImpedance => "High Impedance",
      CommAPhy.DetectionTypeEnum.LowImpedance => "Low Impedance",
      CommAPhy.DetectionTypeEnum.OpenCircuit => "Open Circuit",
      CommAPhy.DetectionTypeEnum.ShortCircuit => "Short Circuit",
      CommAPhy.DetectionTypeEnum.Undefined or
      CommAPhy.DetectionTypeEnum.PresentButInvalid => type.ToString(),
      _ => throw new Exception($"Unexpected ${nameof(CableDiagnosticsIssueType)} enum member: {type}."),
    };
  }

  /// <summary>
  /// Only the four single-wire and differential-pair short and open kinds are critical;
  /// LowImpedance and HighImpedance are not.
  /// </summary>
  public static bool IsCriticalType(CableDiagnosticsIssueType type) {
    return
      type == CableDiagnosticsIssueType.SingleWireShort ||
      type == CableDiagnosticsIssueType.SingleWireOpen ||
      type == CableDiagnosticsIssueType.DifferentialPairShort ||
      type == CableDiagnosticsIssueType.DifferentialPairOpen;
  }

  /// <summary>
  /// Only OpenCircuit and ShortCircuit are critical. Unlike GetDescription, this overload returns
  /// false for any other value instead of throwing.
  /// </summary>
  public static bool IsCriticalType(CommAPhy.DetectionTypeEnum type) {
    return
      type == CommAPhy.DetectionTypeEnum.OpenCircuit ||
      type == CommAPhy.DetectionTypeEnum.ShortCircuit;
  }

}
