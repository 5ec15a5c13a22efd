/*
 * Reads a Spiderman firmware image, recognised by a fixed 64-bit value at address 0. Version,
 * side, board and code are read as single bytes at fixed offsets.
 */
using System;
using Privito.Abstractions;
using Privito.Common.Ihex;

namespace Privito.Images
{
  public class SpidermanImage : FirmwareImage
  {
    public SpidermanImage(ImageStorage storage)
      : base(storage, ChipFamily.Gen3_Spiderman)
    {
    }

    protected override FirmwareInfo ParseFirmware(ImageStorage storage)
    {
      // Major, minor and patch sit at 0x1b, 0x1c and 0x1d, but they are passed to the info
      // constructor in the order patch, minor, major.
      var fpga_sw_version_patch = storage.GetData(0x1d, 1)[0];
      var fpga_sw_version_minor = storage.GetData(0x1c, 1)[0];
      var fpga_sw_version_major = storage.GetData(0x1b, 1)[0];
      var fpga_side = storage.GetData(0x1e, 1)[0];
      var fpga_board = storage.GetData(0x1f, 1)[0];
      var i210_release_ver = storage.GetData(0x35, 1)[0];
      var fpga_code = storage.GetData(0x4A, 1)[0];

      return new SpidermanFirmwareInfo(fpga_sw_version_patch, fpga_sw_version_minor, fpga_sw_version_major, fpga_side, fpga_board, i210_release_ver, fpga_code);
    }

    /// <summary>
    /// The base family comparison is not applied, so firmware info of any family is accepted.
    /// </summary>
    protected override void ValidateFirmware(FirmwareInfo firmware)
    {
      // No validation needed at the moment
    }

    public static bool CheckExisting(ImageStorage storage)
    {
      try
      {
        return storage.GetUInt64(0) == 0x53494D4753504452;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
