/*
 * Describes the flash layout for HDBT Gen2 families. Bank size and offset come from BankTypeMapper
 * by bank number, and the full size depends on the family. Both constructors reject a non-Gen2
 * family.
 */
namespace Privito.Discovering;

using System;
using Privito.Abstractions;

/// <summary>
/// FLASH BANK GEN2.
/// </summary>
public class Gen2FlashInfo : FlashInfo {

  private readonly ChipFamily _family;

  public Gen2FlashInfo(ChipFamily family) {
    _family = ValidateFamily(family);
  }

  public Gen2FlashInfo(ChipFamily family, BankInfo[] banks, byte? current)
    : base(banks, current) {
    _family = ValidateFamily(family);
  }

  protected override ChipFamily Family => _family;
  public override uint FullSize => BankTypeMapper.GetFullMemorySize(this.Family);

  /// <summary>
  /// How unknown bank numbers are handled is up to BankTypeMapper.
  /// </summary>
  public override uint GetBankSize(uint bank) {
    return BankTypeMapper.GetGen2BankTypeByNumber(bank).GetGen2Size();
  }

  public override uint GetBankOffset(uint bank) {
    return BankTypeMapper.GetGen2BankTypeByNumber(bank).GetGen2Offset();
  }

  /// <summary>
  /// Runs before _family is assigned, so no instance is created with a non-Gen2 family; it throws
  /// ArgumentException instead.
  /// </summary>
  private ChipFamily ValidateFamily(ChipFamily family) {
    if (!family.IsHdbtGen2()) {
      throw new ArgumentException($"GEN2 family expected: Actual: {family}.");
    }
    return family;
  }
}
