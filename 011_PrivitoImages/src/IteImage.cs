/*
 * Reads an ITE box firmware image whose version information is the 16 bytes at 0x3100. Detection
 * and parsing read the same bytes, and any exception during reading or validation makes detection
 * return false.
 */
using Privito.Abstractions;
using Privito.Common.Ihex;
using System;

namespace Privito.Images
{
  public class IteImage : FirmwareImage
  {
    const uint VERSION_ADDRESS = 0x3100;

    public IteImage(ImageStorage storage)
      : base(storage, ChipFamily.Gen3_IteBox)
    {
    }    

    protected override FirmwareInfo ParseFirmware(ImageStorage storage)
    {
      return new IteFirmwareInfo(storage.GetData(VERSION_ADDRESS, 16));
    }

    public static bool CheckExisting(ImageStorage storage)
    {
      try
      {
        return IteFirmwareInfo.IsValid(storage.GetData(VERSION_ADDRESS, 16));
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
