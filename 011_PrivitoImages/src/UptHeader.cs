/*
 * Models the UPT header for Gen2 and Gen3 families and converts it to and from bytes. The layout
 * depends on the family. Gen3 headers start at address 0, are 0x20 bytes long and begin with the
 * UPT file number. Gen2 headers start at 0xFE4 and are 0x1C bytes long. Static helpers check
 * storage for a header of a given family and compute the payload checksum.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Images
{
  public class UptHeader
  {
    public readonly ushort MagicNumber = 0xA5A5;

    ChipType _chip;
    FirmwareVersion _fwversion;
    
    public UptHeaderVersion HeaderVersion { get; } = new UptHeaderVersion();

    public UptHeader(ChipFamily family)
    {
      // Any other family throws here, and CheckExisting turns that exception into false.
      if (!family.IsHdbtGen2() && !family.IsHdbtGen3())
        throw new ArgumentException($"Unsupported family: {family}");

      Family = family;
      Chip = Family.DefaultChipType();
      Side = Family.HasSides() ? ChipSide.SRC : ChipSide.NA;
      FwVersion = FirmwareVersion.Empty;
      Endianness = GetDefaultUptEndianness(Family);
    }

    public byte[] RawData { get; set; }

    public ChipFamily Family { get; }

    public ChipType Chip
    {
      get { return _chip; }
      set
      {
        _chip = value;
        // Keeps the chip-subcode bit of the version word in step with the chip. Because
        // Deserialize assigns Chip last, the bit afterwards reflects the parsed chip rather than
        // the bit read from the file.
        HeaderVersion.ChipSubcodeFlag = ProductCodes.HasChipSubcode(_chip);
      }
    }

    public ChipSide Side { get; set; }

    public FirmwareVersion FwVersion
    {
      get { return _fwversion; }
      set { _fwversion = new FirmwareVersion(value.Major, value.Minor, value.Patch); }
    }

    public byte[] FwVersionRawData { get; set; }

    public UptFileNumber UptFileNumber { get; set; }

    public bool EndiannessFlag { get { return HeaderVersion.EndiannessFlag; } set { HeaderVersion.EndiannessFlag = value; } }

    /// <summary>
    /// Endianness has no field of its own; it is stored as a bit of the version word.
    /// </summary>
    public UptEndianness Endianness
    {
      get { return EndiannessFlag ? UptEndianness.New : UptEndianness.Legacy; }
      set { EndiannessFlag = value == UptEndianness.New; }
    }

    // Number of elements in the payload
    public uint LeavesCount { get; set; }

    // Payload size in bytes
    public uint PayloadSize { get; set; }

    // If there is any space between the header and payload
    public uint PayloadOffset { get; set; }

    public byte Checksum { get; set; }

    public uint HeaderAddress => Family.IsHdbtGen3() ? 0x00u : 0xFE4;

    public uint MagicNumberAddress => Family.IsHdbtGen3() ? 4u : 0xFE4;

    public uint HeaderLength => Family.IsHdbtGen3() ? 0x20u : 0x1Cu;    

    public byte[] Serialize()
    {
      List<byte> bytes = new List<byte>();

      // Field order: the Gen3 file number (4 bytes), version word, magic, leaf count, payload
      // size, a fifth 4-byte slot, 8 bytes of firmware info as Deserialize reads them, 2 reserved
      // bytes, chip subcode and checksum. For Gen3 that totals 4+2+2+4+4+4+8+2+1+1 = 32 = 0x20;
      // Gen2 drops the first 4 bytes, giving 0x1C.
      if (Family.IsHdbtGen3())
      {
        bytes.AddRange(ByteConverter.GetBytes(this.UptFileNumber.Value));
      }

      bytes.AddRange(ByteConverter.GetBytes(HeaderVersion.Value));
      bytes.AddRange(ByteConverter.GetBytes(MagicNumber));
      bytes.AddRange(ByteConverter.GetBytes(LeavesCount));
      bytes.AddRange(ByteConverter.GetBytes(PayloadSize));

      // The fifth slot holds the header length for Gen3. For Gen2 it holds the overlay bank space
      // left after the payload and header. Deserialize reads either value into PayloadOffset.
      if (Family.IsHdbtGen3())
        bytes.AddRange(ByteConverter.GetBytes(HeaderLength));
      else
        bytes.AddRange(ByteConverter.GetBytes(BankType.OverlayBank.GetGen2Size() - (this.PayloadSize + HeaderLength)));            

      bytes.AddRange(FirmwareInfo.SerializeForUpt(Chip, Side, FwVersion));
      bytes.AddRange(new byte[2]); // reserved
      bytes.Add(ProductCodes.GetChipSubcode(Chip));
      bytes.Add(Checksum);

      return bytes.ToArray();
    }

    public void Deserialize(byte[] data)
    {
      RawData = data;

      ByteReader reader = new ByteReader(data);

      if(Family.IsHdbtGen3())
        this.UptFileNumber = new UptFileNumber(reader.ReadUInt32());

      ushort headerVersion = reader.ReadUInt16();

      HeaderVersion.Deserialize(headerVersion);

      if (reader.ReadUInt16() != MagicNumber)
        throw new ArgumentException("Failed to deserialize UPT header. Magic number was not found.");

      LeavesCount = reader.ReadUInt32();
      PayloadSize = reader.ReadUInt32();
      PayloadOffset = reader.ReadUInt32();

      byte[] FwVersion_patch_ID = reader.ReadBytes(4);
      byte[] FwVersion_Family = reader.ReadBytes(4);

      // The two 4-byte halves are swapped before parsing.
      byte[] FwVersionRawData = FwVersion_Family.Concat(FwVersion_patch_ID).ToArray();

      var firmware = FirmwareInfo.Parse(FwVersionRawData, FirmwareParsingContext.Upt);
      var productCode = FirmwareInfo.ParseProductCode(FwVersionRawData);

      reader.ReadBytes(2); // reserved

      byte chipSubcode = reader.ReadByte();
      Checksum = reader.ReadByte();

      Chip = ProductCodes.ParseChipUpt(productCode, chipSubcode);
      Side = firmware.Side;
      FwVersion = firmware.Version;
      this.FwVersionRawData = FwVersionRawData;
    }

    public static bool CheckExisting(ImageStorage storage, ChipFamily family)
    {
      try
      {
        UptHeader header = new UptHeader(family);

        if (!storage.TryGetData(header.HeaderAddress, header.HeaderLength, out var serialized))
          return false;

        header.Deserialize(serialized);

        // Finding a header is not enough: the chip family decoded from it must equal the requested
        // family. Any exception, including a missing magic number, yields false.
        return family == header.Chip.GetFamily();
      }
      catch
      {
        return false;
      }
    }

    public static byte CalculateChecksum(byte[] data)
    {
      // Takes the sum of the bytes mod 256 and negates it, so data plus checksum sums to 0 mod
      // 256. For example, {0x10, 0x20} sums to 0x30 and gives 0xD0; empty data gives 0.
      int checksum = 0;

      foreach (byte val in data)
        checksum = (checksum + val) & 0xff;

      if (checksum != 0)
        checksum = 256 - checksum;

      return Convert.ToByte(checksum);
    }

    public static bool CanChangeUptEndianness(ChipFamily family)
    {
      if (family == ChipFamily.Gen3_FXO)
        return false;

      return true;
    }

    public static UptEndianness GetDefaultUptEndianness(ChipFamily family)
    {
      if (family == ChipFamily.Gen3_FXO)
        return UptEndianness.New;

      return UptEndianness.Legacy;
    }
  }
}
