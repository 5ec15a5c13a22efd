/*
 * Base for images that hold several bank images. The constructor walks the subclass's candidate
 * bank numbers, loads each bank that exists into Images and fails if none loaded. Static helpers
 * pick the subclass by family and probe the storage before creating one.
 */
using Privito.Abstractions;
using System.Collections.Generic;
using System;
using System.Linq;
using Privito.Common.Ihex;

namespace Privito.Images
{
  public abstract class MultipleImage : Image
  {
    public List<SingleImage> Images { get; } = new List<SingleImage>();

    protected abstract IEnumerable<uint> PossibleBankNumbers { get; }

    protected abstract bool BankExists(uint bank);

    protected abstract SingleImage LoadBankImage(ImageStorage storage, uint bank);

    public MultipleImage(ImageStorage storage, ChipFamily family)
      : base(storage, family)
    {
      // Init runs inside this constructor, so the overrides it calls execute before any subclass
      // constructor body. They must not rely on fields set there.
      Init();
    }

    /// <summary>
    /// Side comes from the first bank; Init guarantees there is at least one.
    /// </summary>
    public override ChipSide Side => Images.First().Side;

    void Init()
    {
      foreach (var bankId in PossibleBankNumbers)
      {
        if (BankExists(bankId))
        {
          var image = LoadBankImage(Storage, bankId);
          Images.Add(image);
        }
      }

      if (Images.Count == 0)
        throw new Exception("Could not load images for MultipleImage.");
    }

    public static bool CheckExisting(ImageStorage storage, ChipFamily family)
    {
      if (family.IsHdbtGen2())
        return DanMultipleImage.CheckExisting(storage);

      if ((family.IsHdbtGen3() || family.IsAPhy()) && Gen3MultipleImage.CheckExisting(storage, family))
        return true;

      return false;
    }

    public static MultipleImage Create(ImageStorage storage, ChipFamily family)
    {
      if (family.IsHdbtGen2())
        return new DanMultipleImage(storage);

      if (family == ChipFamily.VS63x0)
        return new Vs63x0MultipleImage(storage);

      if (family.IsHdbtGen3() || family.IsAPhy())
        return new Gen3MultipleImage(storage, family);

      throw new ArgumentException($"Could not create MultipleImage for {family} family.");
    }

    public static bool TryCreate(ImageStorage storage, ChipFamily family, out MultipleImage image)
    {
      if (CheckExisting(storage, family))
      {
        // Create is not wrapped, so a failure inside it, such as finding no loadable bank, still
        // throws out of TryCreate.
        image = Create(storage, family);
        return true;
      }

      image = null;
      return false;
    }
  }
}
