/*
 * Base for UPT images, which consist of a header plus a payload made of concatenated leaves.
 * Parsing reads the header during base construction. Save fills in the leaf count, size and
 * checksum, serializes the header and writes header and payload as one block through Combine. The
 * default layout puts the payload just before the header at the end of the first Gen2 bank;
 * subclasses can override Combine and the payload start.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Images
{
  public abstract class UptImage : SingleImage
  {
    protected UptImage(ImageStorage storage, ChipFamily family)
      : base(storage, family)
    {
      // With storage, ParseFirmware has already set Header from the base constructor. Without
      // storage, a default header is created here.
      if (Storage == null)
        Header = new UptHeader(Family);
    }

    public UptHeader Header { get; private set; }

    public ChipType Chip => Header.Chip;

    public override ChipSide Side => Family.HasSides() ? Header.Side : ChipSide.NA;

    public FirmwareVersion Version => Header.FwVersion;

    public override BankType BankType => BankType.OverlayBank;

    protected override FirmwareInfo ParseFirmware(ImageStorage storage)
    {
      // This runs from the SingleImage constructor, before this class's constructor body, which is
      // why Header is created here. ParseChecksum runs next and reads it.
      if (!CheckExisting(storage, Family))
        throw new ImageParsingError("Upt image not found in file.");

      Header = new UptHeader(Family);
      byte[] serialized = storage.GetData(Header.HeaderAddress, Header.HeaderLength);

      Header.Deserialize(serialized);

      var firmware = FirmwareInfo.Create(Header.Chip.GetFamily());

      firmware.Version = Version;
      firmware.IsSrc = Side == ChipSide.SRC;

      return firmware;
    }

    protected override Checksum ParseChecksum(ImageStorage storage) => new Checksum(new[] { Header.Checksum });

    public byte[] GetPayload()
    {
      if (Storage == null)
        return new byte[0];

      uint payloadStart = GetPayloadStartAddress();

      return Storage.GetData(payloadStart, Header.PayloadSize);
    }

    /// <summary>
    /// For Gen2, MagicNumberAddress equals the header address 0xFE4, so the payload ends where the
    /// header begins.
    /// </summary>
    protected virtual uint GetPayloadStartAddress() => Header.MagicNumberAddress - Header.PayloadSize;

    public void Save(string path, List<byte[]> leaves)
    {
      // Writes into a new Intel hex storage rather than the image's own Storage.
      ImageStorage storage = new ImageStorageAdapter(new ImageIhexStorage(), 0xFFFF, ImageStorageByteOrder.IntelLittleEndian);

      storage.SetPath(path);
      Save(storage, leaves);
      storage.Save(path);
    }

    public void Save(ImageStorage storage, List<byte[]> leaves)
    {
      var data = leaves.SelectMany(x => x).ToArray();

      Header.LeavesCount = (uint)leaves.Count;
      Header.PayloadSize = (uint)data.Length;
      // The checksum covers only the payload bytes, not the header.
      Header.Checksum = UptHeader.CalculateChecksum(data);

      var serializedHeader = Header.Serialize();

      DataBlock dataBlock = Combine(serializedHeader, data);

      storage.SetBlock(dataBlock);
    }

    protected virtual DataBlock Combine(byte[] header, byte[] payload)
    {
      byte[] combined = new byte[payload.Length + header.Length];

      payload.CopyTo(combined, 0);
      header.CopyTo(combined, payload.Length);

      // The payload comes first, then the header, and the block is placed so that it ends exactly
      // at FirstBankSize.
      return new DataBlock(Gen2BankHelper.FirstBankSize - (uint)combined.Length, combined);
    }

    public static bool CheckExisting(ImageStorage storage, ChipFamily family) => UptHeader.CheckExisting(storage, family);

    public static UptImage Create(ImageStorage storage, ChipFamily family)
    {
      if (family.IsHdbtGen2())
        return new DanUptImage(storage);

      if (family.IsHdbtGen3())
        return new Gen3UptImage(storage, family);

      throw new ArgumentException($"Could not create UptImage for {family} family.");
    }

    public static bool TryCreate(ImageStorage storage, ChipFamily family, out UptImage image)
    {
      if (CheckExisting(storage, family))
      {
        image = Create(storage, family);
        return true;
      }

      image = null;
      return false;
    }
  }
}
