/*
 * Describes the flash layout for SPDRMN: one region of the BankTypeMapper full size at offset 0,
 * returned for any bank number.
 */
namespace Privito.Discovering;

using Privito.Abstractions;

/// <summary>
/// HW FLASH Spiderman.
/// </summary>
public class SpidermanFlashInfo : FlashInfo {

  public SpidermanFlashInfo() {
  }

  protected override ChipFamily Family => ChipFamily.SPDRMN;
  public override uint FullSize => BankTypeMapper.GetFullMemorySize(this.Family);

  public override uint GetBankSize(uint bank) {
    return this.FullSize;
  }

  public override uint GetBankOffset(uint bank) {
    return 0;
  }

}
