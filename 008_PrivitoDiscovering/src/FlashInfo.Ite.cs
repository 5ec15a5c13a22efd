/*
 * Describes the flash layout for DX5: one region of the BankTypeMapper full size at offset 0,
 * returned for any bank number.
 */
namespace Privito.Discovering;

using Privito.Abstractions;

/// <summary>
/// HW FLASH ITE.
/// </summary>
public class IteFlashInfo : FlashInfo {

  public IteFlashInfo() {
  }

  protected override ChipFamily Family => ChipFamily.DX5;
  public override uint FullSize => BankTypeMapper.GetFullMemorySize(this.Family);

  public override uint GetBankSize(uint bank) {
    return this.FullSize;
  }

  public override uint GetBankOffset(uint bank) {
    return 0;
  }

}
