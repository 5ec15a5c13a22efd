/*
 * Defines the chip programming operations: several burn variants, configure, dump and erase, each
 * a subclass that sets Name and performs its work in ExecuteInternal against the chip, reporting
 * through Progress. Some operations override InitInternal to prepare the concrete Api, and
 * BurnOptimizedOperation's ExecuteInternal depends on the Frames built there. Burn variants pick
 * different Api methods and check the Api's concrete type at run time. Dump operations choose
 * binary or Intel hex output by chip family, then save the result when a file path is given.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Privito.Programming;
using Privito.Communication.Vcp;
using Privito.Discovering.Hif;
using Privito.Communication.Hif;
using Privito.Discovering;
using Tools.Common;
using Privito.Images;
using Privito.Abstractions;
using Privito.Leaves;
using ValUE.Business.Upt;
using ValUE.Business.Leaves;
using Privito.Communication;
using Tools.Scripting;
using Privito.Common.Ihex;
using Privito.Common;

namespace ValUE.Business.Programming
{
  /// <summary>
  /// Wraps any failure of an operation, taking its message from the operation's FailedMessage and
  /// keeping the original exception as InnerException.
  /// </summary>
  public class ProgrammingOperationFailedException : Exception
  {
    public ProgrammingOperation Operation { get; private set; }

    public ProgrammingOperationFailedException(ProgrammingOperation operation, Exception innerException) : base(operation.FailedMessage, innerException)
    {
      this.Operation = operation;
    }
  }

  public class BurnOperation : ImageOperation
  {
    public BurnOperation(Chip chip, Image image, ProgrammingConfig config) : base (chip, image, config) { }

    public override string Name
    {
      get { return "Burn"; }
    }

    /// <summary>
    /// Copies Config.UseSmartBurn onto whichever of the four Api types matches first and then
    /// returns, so only one is set; any other Api type is left as is.
    /// </summary>
    protected override void InitInternal()
    {
      base.InitInternal();

      var vcpApi = this.Api as VcpProgrammingApi;
      if (vcpApi != null)
      {
        vcpApi.UseSmartBurn = this.Config.UseSmartBurn;
        return;
      }

      var danApi = this.Api as DbgDanProgrammingApi;
      if (danApi != null)
      {
        danApi.UseSmartBurn = this.Config.UseSmartBurn;
        return;
      }

      var ayalonApi = this.Api as DbgAyalonProgrammingApi;
      if (ayalonApi != null)
      {
        ayalonApi.UseSmartBurn = this.Config.UseSmartBurn;
        return;
      }

      var hif1Api = this.Api as Hif1ProgrammingApi;
      if (hif1Api != null)
        hif1Api.UseSmartBurn = this.Config.UseSmartBurn;
    }

    protected override void ExecuteInternal()
    {
      // The whole burn is delegated to Api.Burn.
      this.Api.Burn(this.Chip, this.Image, this.Progress, this.CancellationToken);
    }
  }
   
  public class FastBurnOperation : BurnOperation
  {
    public FastBurnOperation(Chip chip, Image image, ProgrammingConfig config) : base(chip, image, config) { }

    public override string Name
    {
      get { return "Fast Burn"; }
    }

    protected override void ExecuteInternal()
    {
      // Only a Hif1ProgrammingApi can fast burn; any other type throws ArgumentException before
      // the chip is touched.
      var api = this.Api as Hif1ProgrammingApi;
      if (api == null)
        throw new ArgumentException("Hif1ProgrammingApi expected.");

      api.FastBurn(this.Chip, this.Image, this.Progress, this.CancellationToken);
    }
  }

  /// <summary>
  /// Builds every block write as a raw VCP frame up front, then sends the frames one at a time
  /// through the Vcp exchange instead of calling Api.Burn; ExecuteInternal casts Api to
  /// VcpProgrammingApi, so other Api types throw InvalidCastException.
  /// </summary>
  public class BurnOptimizedOperation : BurnOperation
  {
    public byte[][] Frames { get; private set; }

    public BurnOptimizedOperation(Chip chip, Image image) : base(chip, image, ProgrammingConfig.Default) { }


    public override string Name
    {
      get { return "Burn"; }
    }

    /// <summary>
    /// Unlike the base, this leaves UseSmartBurn untouched and only fills Frames.
    /// </summary>
    protected override void InitInternal()
    {
      int maxDataSize = 4000;

      // Splits the image into blocks of at most 4000 data bytes with relative addresses.
      var blocks = this.Image.GetBlocksRelative(maxDataSize);
      // Bank is the BankNumber of a SingleImage truncated to a byte, 0xFF for a MultipleImage on a
      // Va60xx family chip, and 0 otherwise.
      byte bank = 0;
      if (this.Image is SingleImage)
        bank = (byte)((SingleImage)this.Image).BankNumber;
      else if (Image is MultipleImage && this.Chip.Family.IsVa60xx())
        bank = 0xFF;

      var address = this.Chip.GetEffectiveVcpAddress();
      // Each block becomes an EpromLeaf write whose address and data are packed as a HIF set
      // request, repacked as a VcpTlv and framed for the chip's effective VCP address; only the
      // frame bytes are kept.
      Frames = blocks.Select(b =>
      {
        var eprom = new EpromLeaf();
        eprom.InitWrite(bank, b.Address, b.Data);
        var leaf = (Privito.Discovering.Hif.Leaf)eprom;
        var tlv = new VcpTlv(((VcpTlv)HifPacket.CreateSetRequest((uint)leaf.Address, leaf.Data)).Bytes);
        return new VcpFrame(address, tlv).Bytes;
      }).ToArray();
    }

    protected override void ExecuteInternal()
    {
      var api = (VcpProgrammingApi)this.Api;

      this.Progress.Report(0);
      var counter = new ProgressCounter(this.Progress, this.Frames.Length);
      foreach (var frame in this.Frames)
      {
        // Cancellation is checked before each frame, so a cancel stops between frames and the
        // frames already sent stay written.
        this.CancellationToken.ThrowIfCancellationRequested();

        var buffer = api.HifApi.Hif.Vcp.Exchange(frame);
        // A reply of exactly 28 bytes whose last byte is 0x64 is accepted without parsing; any
        // other reply is parsed and both the VCP header and the HIF payload return codes are
        // checked, throwing if either is negative.
        if (buffer.Length != 28 || buffer[27] != 0x64)
        {
          var frame2 = new VcpFrame(buffer);
          frame2.Header.ThrowIfRetCodeIsNegative();
          new HifPacket(frame2.Payload.Bytes).ThrowIfRetCodeIsNegative();
        }

        counter.Increment();
      }

      this.Progress.Report(100);
    }
  }

  public class SafeBurnOperation : BurnOperation
  {
    public SafeBurnOperation(Chip chip, Image image, ProgrammingConfig config) : base(chip, image, config) { }

    public override string Name
    {
      get { return "Safe Burn"; }
    }

    /// <summary>
    /// Runs the base setup first, then sets UseSmartBurn again for a Vcp or Hif1 Api.
    /// </summary>
    protected override void InitInternal()
    {
      base.InitInternal();

      var vcpApi = this.Api as VcpProgrammingApi;
      if (vcpApi != null)
      {
        vcpApi.UseSmartBurn = this.Config.UseSmartBurn;
        return;
      }

      var hif1Api = this.Api as Hif1ProgrammingApi;
      if (hif1Api != null)
        hif1Api.UseSmartBurn = this.Config.UseSmartBurn;
    }

    protected override void ExecuteInternal()
    {
      // Prefers Hif1's SafeBurn, then SafeBurnAyalon on a Vcp Api, and throws ArgumentException
      // for any other Api type.
      var api = this.Api as Hif1ProgrammingApi;
      if (api != null)
      {
        api.SafeBurn(this.Chip, this.Image, this.Progress, this.CancellationToken);
        return;
      }

      var api2 = this.Api as VcpProgrammingApi;
      if (api2 != null)
      {
        api2.SafeBurnAyalon(this.Chip, this.Image, this.Progress, this.CancellationToken);
        return;
      }

      throw new ArgumentException("AyalonProgrammingApi or VcpProgrammingApi expected.");
    }
  }

  public class ConfigureOperation : ImageOperation
  {
    public UptPackage Package { get; }

    /// <summary>
    /// Loads the leaf database for the chip family and turns the UPT image into a package of leaves
    /// when the operation is built.
    /// </summary>
    public ConfigureOperation(Chip chip, UptImage image) : base(chip, image, ProgrammingConfig.Default)
    {
      var database = new LeafDatabase(XmlDatabases.Get(chip.Family));
      this.Package = new UptPackage(database, image);
    }

    public override string Name
    {
      get { return "Configure"; }
    }

    public override string NameGerund
    {
      get { return "Configuring"; }
    }

    /// <summary>
    /// Writes each package leaf in order over the chip's ActiveTransport with a new HifApi rather
    /// than through Api; the loop does not consult CancellationToken.
    /// </summary>
    protected override void ExecuteInternal()
    {
      this.Progress.Report(0);
      var counter = new ProgressCounter(this.Progress, this.Package.Leaves.Count());
      var api = new HifApi(this.Chip.ActiveTransport);
      foreach (var leaf in this.Package.Leaves)
      {
        var chipLeaf = new Privito.Discovering.Hif.Leaf(leaf.Address) { Data = leaf.SerializePayload() };
        api.Set(this.Chip, chipLeaf, false);
        counter.Increment();
      }

      this.Progress.Report(100);
    }
  }

  /// <summary>
  /// Subclasses supply the Intel hex and binary dump routines, and ExecuteInternal chooses between
  /// them and saves the result.
  /// </summary>
  public abstract class DumpBaseOperation : ProgrammingOperation
  {
    public string FilePath { get; }
    public ImageStorage Storage { get; private set; }

    public DumpBaseOperation(Chip chip, string path, ProgrammingConfig config) : base(chip, config)
    {
      this.FilePath = path;
    }

    protected abstract ImageIhexStorage ExecuteDump();

    protected abstract ImageBinaryStorage ExecuteDumpToBinary();

    /// <summary>
    /// File.Create runs before the dump, so a given path is created or truncated even if the dump
    /// then throws.
    /// </summary>
    protected override void ExecuteInternal()
    {
      // VA16600 chips take the binary dump, which is saved only when FilePath is set.
      if (this.Chip.Family == ChipFamily.VA16600)
      {
        using (var f = this.FilePath != null ? File.Create(this.FilePath) : null)
          this.Storage = this.ExecuteDumpToBinary();

        if (this.FilePath != null)
        {
          this.Storage.SetPath(this.FilePath);
          this.Storage.Save(this.FilePath);
        }
      }
      else
      {
        using (var f = this.FilePath != null ? File.Create(this.FilePath) : null)
          this.Storage = this.ExecuteDump();

        // For other families the storage records the path; big-endian storage has its word bytes
        // swapped before saving, while little-endian storage is saved as is.
        this.Storage.SetPath(this.FilePath);

        if (this.FilePath != null)
        {
          if (this.Storage.ByteOrder == ImageStorageByteOrder.LittleEndian)
            this.Storage.Save(this.FilePath);
          else
            ((ImageStorage)((ImageIhexStorage)this.Storage).ChangeWordsByteorder()).Save(this.FilePath);
        }
      }
    }
  }

  public class DumpBankOperation : DumpBaseOperation
  {
    public uint Bank { get; private set; }
    public DumpMode Mode { get; private set; }

    public DumpBankOperation(Chip chip, string filePath, uint bank, DumpMode mode, ProgrammingConfig config) : base(chip, filePath, config)
    {
      this.Bank = bank;
      this.Mode = mode;
    }

    public override string Name
    {
      get { return "Dump"; }
    }

    public override string Description
    {
      // Single throws if no bank, or more than one, has this number.
      get { return string.Format("{0} bank {1}", base.Description, this.Chip.Banks.Single(t => t.Number == this.Bank).Type); }
    }

    protected override ImageIhexStorage ExecuteDump()
    {
      return this.Api.DumpBank(Chip, this.Bank, this.Mode, this.Progress, this.CancellationToken);
    }

    /// <summary>
    /// A single-bank binary dump is not supported, so DumpBankOperation on a VA16600 chip ends in
    /// NotSupportedException.
    /// </summary>
    protected override ImageBinaryStorage ExecuteDumpToBinary()
    {
      throw new NotSupportedException();
    }
  }

  public class DumpFullOperation : DumpBaseOperation
  {
    public DumpFullOperation(Chip chip, string filePath, ProgrammingConfig config) : base(chip, filePath, config) { }

    public override string Name
    {
      get { return "Dump Full"; }
    }

    protected override ImageIhexStorage ExecuteDump()
    {
      return this.Api.DumpFull(Chip, this.Progress, this.CancellationToken);
    }

    /// <summary>
    /// A full binary dump needs a SilProgrammingApi, and any other type throws.
    /// </summary>
    protected override ImageBinaryStorage ExecuteDumpToBinary()
    {
      var api = this.Api as SilProgrammingApi;
      if (api != null)
      {
        return api.DumpFullToBinary(Chip, this.Progress, this.CancellationToken);
      }

      throw new Exception("SilProgrammingApi expected.");
    }
  }

  /// <summary>
  /// Shares the Erase name and builds Description from the base text plus BankName.
  /// </summary>
  public abstract class EraseOperation : ProgrammingOperation
  {
    public abstract string BankName { get; }

    public EraseOperation(Chip chip, ProgrammingConfig config) : base(chip, config) { }

    public override string Name
    {
      get { return "Erase"; }
    }
      
    public override string Description
    {
      get { return base.Description + " bank " + this.BankName; }
    }
  }

  public class EraseFullOperation : EraseOperation
  {
    public EraseFullOperation(Chip chip, ProgrammingConfig config) : base(chip, config) { }

    public override string BankName
    {
      get { return "All"; }
    }

    /// <summary>
    /// Erases the whole chip through Api.EraseFull.
    /// </summary>
    protected override void ExecuteInternal()
    {
      this.Api.EraseFull(this.Chip, this.Progress, this.CancellationToken);
    }
  }
}
