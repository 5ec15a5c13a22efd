/*
 * Describes a fixed flash layout for VA41610 taken from Hif1 EPROM constants: every bank has the
 * full size, bank 0 sits at offset 0 and any other bank at FullSize.
 */
namespace Privito.Discovering;

using Privito.Abstractions;

/// <summary>
/// HW FLASH Ayalon.
/// </summary>
public sealed class AyalonFlashInfo : FlashInfo {

  public AyalonFlashInfo() {
  }

  /// <summary>
  /// The current bank is assigned after the base constructor, which itself leaves CurrentBank null.
  /// </summary>
  public AyalonFlashInfo(BankInfo[] banks, byte currentBank)
    : base(banks) {
    this.CurrentBank = currentBank;
  }

  protected override ChipFamily Family => ChipFamily.VA41610;
  public override uint FullSize => Hif1.EPROM_PARAMETERS.FLASH_SIZE_128KB;
  public override uint SectorSize => Hif1.EPROM_PARAMETERS.SECTOR_SIZE;

  public override uint GetBankSize(uint bank) {
    return this.FullSize;
  }

  public override uint GetBankOffset(uint bank) {
    // Example: bank 1 starts at FullSize, directly after bank 0.
    if (bank != 0) {
      return this.FullSize;
    }

    return 0;
  }

}
