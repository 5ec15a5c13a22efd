/*
 * Serves as the base for the per-family flash layouts. It stores a copy of the bank list and the
 * active and current bank and UPT selectors, and leaves the full size, bank size and bank offset
 * to subclasses. Empty chooses the subclass from the chip family.
 */
namespace Privito.Discovering;

using System;
using System.Linq;
using Privito.Abstractions;

public abstract class FlashInfo : IFlash {

  protected abstract ChipFamily Family { get; }

  /// <summary>
  /// The 4 KB default applies unless a subclass overrides it.
  /// </summary>
  public virtual uint SectorSize { get; } = 0x1000;
  public abstract uint FullSize { get; }

  public FlashInfo()
    : this(null) {
  }

  public FlashInfo(BankInfo[] banks)
    : this(banks, null) {
  }

  public FlashInfo(BankInfo[] banks, byte? currentBank) {
    // Stores a copy of the given banks and turns null into an empty array.
    Banks = banks?.ToArray() ?? new BankInfo[0];
    CurrentBank = currentBank;
  }

  public BankInfo[] Banks { get; set; }

  public byte? ActiveBank { get; set; }
  public byte? ActiveUpt { get; set; }

  public byte? CurrentBank { get; set; }
  public byte? CurrentUpt { get; set; }

  /// <summary>
  /// The IFlash view wraps Banks in a new BankCollection on every access.
  /// </summary>
  BankCollection IFlash.Banks => new BankCollection(Banks);

  public abstract uint GetBankSize(uint bank);
  public abstract uint GetBankOffset(uint bank);

  /// <summary>
  /// Arms are tested in order, so VA41610 and VA41630 are matched before the Gen3 and APhy checks.
  /// Any family no arm matches throws ArgumentException.
  /// </summary>
  public static FlashInfo Empty(ChipFamily family) {
    return family switch {
      ChipFamily.VA41610 => new AyalonFlashInfo(),
      ChipFamily.VA41630 => new Gen2FlashInfo(family),
      _ when family.IsHdbtGen3() => new Gen3FlashInfo(family),
      ChipFamily.SPDRMN => new SpidermanFlashInfo(),
      ChipFamily.DX5 => new IteFlashInfo(),
      _ when family.IsAPhy() => new APhyFlashInfo(family),
      _ => throw new ArgumentException($"Unsupported chip family: {family}"),
    };
  }

}
