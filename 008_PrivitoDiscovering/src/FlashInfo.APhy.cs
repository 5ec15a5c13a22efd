/*
 * Describes a fixed flash layout for APhy chips: a single bank 0 spans the full 16 MB at offset 0,
 * with 64 KB sectors. The family is kept as passed in.
 */
namespace Privito.Discovering;

using Privito.Abstractions;

/// <summary>
/// HW FLASH APhy.
/// </summary>
public class APhyFlashInfo : FlashInfo {

  private readonly ChipFamily _family;

  public APhyFlashInfo(ChipFamily family) {
    _family = family;
  }

  public APhyFlashInfo(ChipFamily family, BankInfo[] banks)
    : base(banks) {
    _family = family;
  }

  protected override ChipFamily Family => _family;
  public override uint FullSize => 16777216; //   16 MB
  public override uint SectorSize => 65536; //   64 KB

  public override uint GetBankSize(uint bank) {

    // Any bank other than 0 reports size 0.
    if (bank != 0) {
      return 0;
    }

    return this.FullSize;
  }

  /// <summary>
  /// Every bank, valid or not, reports offset 0.
  /// </summary>
  public override uint GetBankOffset(uint bank) {
    return 0;
  }

}
