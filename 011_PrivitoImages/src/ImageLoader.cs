/*
 * Finds out what kind of image a storage holds by probing image types in a fixed order and
 * returning the first match, or null if nothing matches. The probes run against two adapters over
 * the same storage, which differ only in their second argument. The private TryCreate helper
 * bundles the probe sequence that most Gen3 families share.
 */
using Privito.Common.Ihex;
using Privito.Abstractions;

namespace Privito.Images
{
  public class ImageLoader
  {
    public Image Load(ImageStorage storage)
    {
      ImageStorageAdapter adapter0Adr = new ImageStorageAdapter(storage, 0xFFFF, ImageStorageByteOrder.IntelLittleEndian);
      ImageStorageAdapter adapter3Adr = new ImageStorageAdapter(storage, 0x3F, ImageStorageByteOrder.IntelLittleEndian);

      // Order matters here: the first probe that accepts the data wins, so reordering these checks
      // can change which type a file loads as.
      if (FirmwareImage.TryCreate(adapter0Adr, ChipFamily.Gen1, out FirmwareImage firmware))
        return firmware;

      if (MultipleImage.TryCreate(adapter0Adr, ChipFamily.Gen2, out MultipleImage multipleImage))
        return multipleImage;

      // Gen2 firmware is tried only through the 0x3F adapter, and only after the Gen2
      // multiple-image check on the other adapter has failed.
      if (FirmwareImage.TryCreate(adapter3Adr, ChipFamily.Gen2, out firmware))
        return firmware;

      if (UptImage.TryCreate(adapter0Adr, ChipFamily.Gen2, out UptImage uptImage))
        return uptImage;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_FXO, out Image image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.VS63x0, out image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_ZC , out image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_Select_SIP, out image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_Select_Isolated, out image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_ZC_Select_Isolated, out image))
        return image;

      if(TryCreate(adapter0Adr, ChipFamily.Gen3_Ethernet, out image))
        return image;

      // APhy families use their own sequence, which ends with a config image rather than UPT
      // probes.
      if(MultipleImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_M, out multipleImage))
        return multipleImage;

      if (FirmwareImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_M, out firmware))
        return firmware;

      if(APhyConfigImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_M, out APhyConfigImage aphyConfigImage))
        return aphyConfigImage;

      if (MultipleImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_G4, out multipleImage))
        return multipleImage;

      if (FirmwareImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_G4, out firmware))
        return firmware;

      if(APhyConfigImage.TryCreate(adapter0Adr, ChipFamily.Gen3_APhy_G4, out aphyConfigImage))
        return aphyConfigImage;

      if (FirmwareImage.TryCreate(adapter0Adr, ChipFamily.Gen3_Spiderman, out firmware))
        return firmware;

      if (FirmwareImage.TryCreate(adapter0Adr, ChipFamily.Gen3_IteBox, out firmware))
        return firmware;

      // This is the last check before giving up: it looks for a flash header at address 0.
      if (FlashHeaderImage.CheckExisting(adapter0Adr, 0u))
        return new FlashHeaderImage(adapter0Adr, 0xBADDC0DEu);

      return null;
    }

    /// <summary>
    /// Tries a multiple image, then firmware, then a UPT multiple image if the family supports one,
    /// then a single UPT image. The out value is null when none of them matches.
    /// </summary>
    bool TryCreate(ImageStorageAdapter adapter, ChipFamily family, out Image image)
    {
      if (MultipleImage.TryCreate(adapter, family, out MultipleImage multipleImage))
      {
        image = multipleImage;
        return true;
      }

      if (FirmwareImage.TryCreate(adapter, family, out FirmwareImage firmwareImage))
      {
        image = firmwareImage;
        return true;
      }

      if (family.SupportsUptMultiple()
        && UptMultipleImage.TryCreate(adapter, family, out UptMultipleImage uptMultipleImage))
      {
        image = uptMultipleImage;
        return true;
      }

      if(UptImage.TryCreate(adapter, family, out UptImage uptImage))
      {
        image = uptImage;
        return true;
      }

      image = null;
      return false;
    }
  }
}
