/*
 * Builds and reads Gen3 UPT images, where the header sits at address 0 and the payload follows it
 * directly. Header and payload are written as one block at address 0 in overlay bank 2.
 */
using Privito.Common.Bytes;
using System;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
  public class Gen3UptImage : UptImage
  {
    public Gen3UptImage(ImageStorage storage, ChipFamily family)
      : base(storage, family)
    {
      SetBankNumber(2);
    }

    public override BankType BankType => BankType.OverlayBank;

    public UptFileNumber UptFileNumber => Header.UptFileNumber;

    public uint DataSize => Header.HeaderLength + Header.PayloadSize;

    protected override uint GetPayloadStartAddress() => Header.HeaderLength;

    protected override DataBlock Combine(byte[] header, byte[] payload)
    {
      var combined = new byte[payload.Length + header.Length];

      header.CopyTo(combined, 0);
      payload.CopyTo(combined, header.Length);

      return new DataBlock(0u, combined);
    }

    /// <summary>
    /// The Gen3_FXO header supplies only the address and length to read. The family returned comes
    /// from the chip type parsed out of the header, and it stays Unknown when reading or parsing
    /// fails.
    /// </summary>
    public static bool TryParseFamily(ImageStorage storage, out ChipFamily family)
    {
      family = ChipFamily.Unknown;
      UptHeader header = new UptHeader(ChipFamily.Gen3_FXO);

      if (!storage.CanGetData(header.HeaderAddress, header.HeaderLength))
        return false;

      byte[] serialized = storage.GetData(header.HeaderAddress, header.HeaderLength);

      try { header.Deserialize(serialized); }
      catch { return false; }

      family = header.Chip.GetFamily();

      return true;
    }

    public static Gen3UptImage Create(ChipType chip, FirmwareVersion version, UptFileNumber number)
    {
      // With null storage no parsing happens, so the UptImage constructor builds a default header
      // and this initializer fills it in. Setting Chip also updates the header's chip subcode
      // flag.
      return new Gen3UptImage(null, chip.GetFamily())
      {
        Header =
        {
          Chip = chip,
          FwVersion = version,
          UptFileNumber = number
        }
      };
    }
  }
}
