/*
 * Describes the flash layout for Gen3 chips, built from the BankInfo list reported for the chip.
 * The full size is the end address of the highest-numbered bank. Sectors are 64 KB for VA41620 and
 * use the 4 KB base size otherwise.
 */
namespace Privito.Discovering;

using System.Linq;
using Privito.Abstractions;

/// <summary>
/// FLASH BANK GEN3.
/// </summary>
public class Gen3FlashInfo : FlashInfo {

  private ChipFamily _family;

  public Gen3FlashInfo(ChipFamily family) {
    _family = family;
  }

  public Gen3FlashInfo(ChipFamily family, BankInfo[] banks)
    : base(banks) {
    _family = family;
  }

  protected override ChipFamily Family => _family;

  public override uint FullSize {
    get {
      // With no banks reported, the full size falls back to 0x100000 (1 MB).
      if (this.Banks?.Count() == 0) {
        return 0x100000;
      }

      // Example: if the top bank starts at 0x80000 with size 0x80000, the full size is 0x100000.
      // Single throws if two banks share the highest number.
      var maxNumber = this.Banks.Max(x => x.Number);
      var bank = this.Banks.Single(x => x.Number == maxNumber);
      return bank.StartAddress + bank.SizeB;
    }
  }

  public override uint SectorSize => this.Family == ChipFamily.VA41620 ? 0x00010000u : base.SectorSize;

  public override uint GetBankSize(uint bank) {
    // Bank size comes from the monitor; a default size is used when the monitor does not report it.

    var result = this.Banks.SingleOrDefault(x => x.Number == bank);
    // An unknown bank number throws, and so do duplicate entries through SingleOrDefault.
    if (result == null) {
      throw new System.Exception($"Could not resolve bank size by bank number {bank}");
    }

    var bankSize = result.SizeB;
    // A reported size of 0 counts as missing and becomes 1024 bytes.
    return bankSize == 0 ? 1024u : bankSize;
  }

  /// <summary>
  /// Always 0; bank positions are carried by StartAddress in Banks instead.
  /// </summary>
  public override uint GetBankOffset(uint bank) {
    return 0;
  }

}
