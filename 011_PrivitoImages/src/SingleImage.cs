/*
 * Base for images that hold one firmware bank. With storage, the constructor parses firmware info,
 * validates it and reads the checksum, in that order. Without storage, Firmware and Checksum stay
 * null, as for images built from scratch.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
  public abstract class SingleImage : Image
  {
    uint _bankNumber;

    public FirmwareInfo Firmware { get; }

    public Checksum Checksum { get; }

    protected SingleImage(ImageStorage storage, ChipFamily family)
      : base(storage, family)
    {
      if (Storage != null)
      {
        // These virtual calls run from the base constructor, before subclass constructors.
        // UptImage relies on this to set its header here.
        var fw = ParseFirmware(storage);
        ValidateFirmware(fw);
        Firmware = fw;
        Checksum = ParseChecksum(storage);
      }
    }

    public override ChipSide Side => Family.HasSides() ? Firmware.Side : ChipSide.NA;

    public virtual BankType BankType => BankType.SingleBank;

    public virtual uint BankNumber => _bankNumber;

    public void SetBankNumber(uint bankNumber) => _bankNumber = bankNumber;

    public void SetBank(uint bank) => SetBankNumber(bank);

    public virtual uint BankOffset => 0;

    protected abstract FirmwareInfo ParseFirmware(ImageStorage storage);
    
    protected virtual void ValidateFirmware(FirmwareInfo firmware)
    {
      if (firmware.Family != Family)
        throw new ImageParsingError($"{Family} image not found in file.");
    }

    protected virtual Checksum ParseChecksum(ImageStorage storage) => Checksum.Empty;
  }
}
