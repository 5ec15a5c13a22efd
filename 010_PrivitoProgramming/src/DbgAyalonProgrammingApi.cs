using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Discovering;
using Privito.Discovering.Dbg;
using Privito.Discovering.Hif1;
using Privito.Discovering.Regs;
using Privito.Images;
using Privito.Programming.Dbg;

namespace Privito.Programming;

/// <summary>
/// Programming api via <see cref="DbgApi"/>.
/// </summary>
public class DbgAyalonProgrammingApi : IProgrammingApi
{
    /// <summary>
    /// Transport responsible for sending and receiving bytes.
    /// </summary>
    public ITransport Transport { get; private set; }

    /// <summary>
    /// Fast burn - burns only if the flash value doesn't equal to data value.
    /// </summary>
    public bool UseSmartBurn { get; set; }

    /// <summary>
    /// Create instance 
    /// </summary>
    /// <param name="transport">Transport</param>
    public DbgAyalonProgrammingApi(ITransport transport)
    {
        Transport = transport;
    }

    #region IProgrammingApi

    /// <inheritdoc />
    public void EraseFull(IChip target, Progress progress, CancellationToken cancellationToken)
    {
        Erase(target, progress, cancellationToken);
    }

    /// <inheritdoc />
    public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancellationToken)
    {
        // The bank number is not used; every bank erase is the same full erase as EraseFull.
        Erase(target, progress, cancellationToken);
    }

    private void Erase(IChip target, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);

        // Prepare erase progress 
        progress.Report(0);

        // Erase command
        api.EraseFullAyalon(target);

        // Wait erase
        WaitFlashIsReady(10100, progress, cancellationToken);

        // Finish
        progress.Report(100);
    }

    /// <summary>
    /// This is a fixed-time wait: the flash status is never polled, so the full time always elapses
    /// unless cancelled.
    /// </summary>
    private void WaitFlashIsReady(uint waitTimeMs, Progress progress, CancellationToken cancellationToken)
    {
        // Wait erase
        Stopwatch sw = new Stopwatch();
        sw.Start();

        long start = sw.ElapsedMilliseconds;
        // One step is a hundredth of the wait plus one, so the progress value stays below 100
        // during the loop; for 10100 ms the step is 102 ms and the last report is about 99.
        int step = ((int)waitTimeMs / 100) + 1; // make 100 steps

        // Wait flash ready
        while ((sw.ElapsedMilliseconds - start) < waitTimeMs)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Update progress
            progress.Report((int)(sw.ElapsedMilliseconds - start) / step);

            // Sleep 
            Thread.Sleep(step);
        }

        sw.Stop();
    }

    /// <inheritdoc />
    public void Burn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);

        // Blocks are 128 bytes at absolute addresses; the same split is used by Verify so both
        // walk the same addresses.
        var blocks = image.GetBlocksAbsolute(128, 128).ToList();

        if (UseSmartBurn)
        {
            // Smart burn may drop blocks, so the total count is taken after filtering; if every
            // block is dropped the loop does nothing and only 0 and 100 are reported.
            blocks = SmartBurn.FilterBurnBlocks(blocks);
        }

        int totalBlocks = blocks.Count;
        uint completedBlocks = 0;

        // Prepare burn progress 
        progress.Report(0);

        // Init EPROM
        api.InitEprom(target);

        // Burn EPROM by chunks
        foreach (var block in blocks)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Burn EPROM chunk
            api.BurnEpromBlockAyalon(target, block.Address, block.Data);

            // Update progress
            completedBlocks++;
            // Progress is computed from the filtered count, so it reaches 100 only over the blocks
            // actually burned.
            progress.Report((int)((float)completedBlocks / totalBlocks * 100));
        }

        // Finish
        progress.Report(100);
    }

    #endregion

    /// <inheritdoc />
    public void Verify(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);

        // Get blocks for verifying
        var blocks = image.GetBlocksAbsolute(128, 128);

        // Get total blocks count
        var totalBlocks = blocks.Count();

        // Completed blocks
        uint completedBlocks = 0;

        // Prepare verify progress 
        progress.Report(0);

        // Init EPROM
        api.InitEprom(target);

        // Verify EPROM by chunks
        foreach (var block in blocks)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Verify EPROM chunk
            api.VerifyEpromBlockAyalon(target, block.Address, block.Data);

            // Update progress
            completedBlocks++;
            progress.Report((int)((float)completedBlocks / totalBlocks * 100));
        }

        // Finish
        progress.Report(100);
    }

    /// <inheritdoc />
    public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancellationToken)
    {
        return Dump(target, 0, DumpMode.Relative, progress, cancellationToken);
    }

    /// <inheritdoc />
    public ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode options, Progress progress, CancellationToken cancellationToken)
    {
        return Dump(target, bank, options, progress, cancellationToken);
    }

    private ImageIhexStorage Dump(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);

        // Size of flash memory
        uint flashSize = api.ReadFlashSize(target);

        // Flash memory bank offset
        uint bankOffset = target.Flash.GetBankOffset(bank);

        // Write blocks as ihex
        ImageIhexStorage image = new ImageIhexStorage();

        // Prepare read progress 
        progress.Report(0);

        // Init EPROM
        api.InitEprom(target);

        // One buffer of a sector size is reused for every read and passed by ref, so the read may
        // replace it.
        byte[] block_buffer = new byte[(int)EPROM_PARAMETERS.SECTOR_SIZE];

        // Read EPROM
        for (uint i = 0; i < flashSize; i += EPROM_PARAMETERS.SECTOR_SIZE)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Read EPROM chunk
            api.ReadEpromBlock(target, bankOffset + i, ref block_buffer);

            // Store chunk to image
            uint address = mode == DumpMode.Absolute ? bankOffset + i : i;
            // The same buffer is handed to SetData on each pass.
            image.SetData(address, block_buffer);

            // Update progress
            progress.Report((int)((float)i * 100 / (float)flashSize));
        }

        // fix sw version for bank2
        if (bank != 0)
        {
            // Only the low 16 bits of the validity address are kept, giving an offset within the
            // bank.
            uint address = (AyalonSBHeaderParams.FW_VALIDITY_BYTES_ADDRESS & 0xFFFF);
            // In absolute mode the bank offset is added, the same base used for the sector
            // addresses.
            uint offset = (uint)(mode == DumpMode.Absolute ? bankOffset : 0);
            image.SetData(address + offset, new byte[] { 0xff, 0xff, 0xff, 0xff });
        }

        // Finish
        progress.Report(100);

        return image;
    }

    /// <inheritdoc />
    public void Reset(IChip target)
    {
        DbgApi api = new DbgApi(Transport);
        api.ResetAyalon(target);
    }

    /// <inheritdoc />
    public void Revert(IChip target)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public bool IsInternalMode(IChip target)
    {
        DbgApi api = new DbgApi(Transport);

        try
        {
            var reg = api.ReadReg<ConfigBusReg>(target, false);
            return reg.BootMode == BootMode.Eprom;
        }
        catch (Exception ex)
        {
            var log = Logs.Get(Transport.PortName);
            // The format string has no placeholder, so the exception is not part of the logged
            // text.
            log.Debug(string.Format("Read boot failed.", ex));
            // Any read failure, including a lost connection, is reported as not in internal mode.
            return false;
        }
    }

    /// <inheritdoc />
    public void Confirm(IChip target)
    {
    }
}
