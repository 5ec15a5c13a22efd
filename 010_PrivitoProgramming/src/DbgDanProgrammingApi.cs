/*
 * Drives flash operations on the chip through DbgApi: full or bank erase, block burn and verify,
 * sector dumps, reset and a boot-mode check. Each public method builds its own DbgApi over the
 * shared Transport. Erase paths issue a write enable before erasing and rely on the base class's
 * status polling and sector walking. Burn, verify and dump call InitWriteSize before moving data.
 * Verify resets the shared _firstTime flag before its block loop.
 */
using System;
using System.Collections.Generic;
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
using Privito.Discovering.Regs;
using Privito.Images;
using Privito.Programming.Dbg;

namespace Privito.Programming;

/// <summary>
/// ProgrammingApi implementation for Privito.
/// </summary>
public class DbgDanProgrammingApi : DbgFlashMacronixProgrammingApi, IProgrammingApi
{
    /// <summary>
    /// Gets Transport.
    /// </summary>
    public ITransport Transport { get; private set; }

    /// <summary>
    /// Fast burn - burns only if the flash value doesn't equal to data value.
    /// </summary>
    public bool UseSmartBurn { get; set; }

    /// <summary>
    /// Passed by reference into each VerifyEpromBlockDan call, so the value left by one block
    /// carries into the next; Verify sets it back to true before its loop.
    /// </summary>
    private bool _firstTime = true;

    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// <param name="transport">Transport.</param>
    public DbgDanProgrammingApi(ITransport transport)
    {
        Transport = transport;
    }

    #region IProgrammingApi
    /// <inheritdoc/>
    public void EraseFull(IChip target, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);
        api.WriteEnable(target);
        api.EraseFull(target);
        // Polls the status register for up to 33000 ms; the base method throws if the chip reports
        // ready in under 1000 ms or is still busy when the time runs out.
        WaitUntilFlashIsReady(target, 1000, 33000, api, progress, cancellationToken);
        return;
    }

    /// <inheritdoc/>
    public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancellationToken)
    {
        BankType bankToErase = BankTypeMapper.GetGen2BankTypeByNumber(bank);

        // For the bootloader bank a full chip erase runs first, and execution then continues into
        // the sector erase below.
        if (bankToErase == BankType.Bootloader)
        {
            EraseFull(target, progress, cancellationToken);
        }

        DbgApi api = new DbgApi(Transport);
        api.WriteEnable(target);

        uint offset = bankToErase.GetGen2Offset();
        const uint sectorSize = 4096;
        // EraseBlock takes the size minus one. For an aligned offset and a bank size of 8192, the
        // loop erases the sector at offset and the non-zero remainder erases offset + 4096, so
        // exactly two sectors are erased.
        uint sizeInBytes = bankToErase.GetGen2Size() - 1;

        EraseBlock(api, target, offset, sectorSize, sizeInBytes, cancellationToken);

        return;
    }

    /// <inheritdoc/>
    public void Burn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);
        var blocks = image.GetBlocksAbsolute(128, 128).ToList();
        if (UseSmartBurn)
        {
            blocks = SmartBurn.FilterBurnBlocks(blocks);
        }

        int totalBlocks = blocks.Count;
        int completedBlocks = 0;

        // Prepare burn progress 
        progress.Report(0);
        // Must run before any BurnEpromBlockDan call. With no blocks, for example when smart burn
        // filters out every one, only the 0 and 100 progress reports are made.
        api.InitWriteSize(target);

        foreach (var block in blocks)
        {
            cancellationToken.ThrowIfCancellationRequested();
            api.BurnEpromBlockDan(target, block.Address, block.Data);
            completedBlocks++;
            progress.Report((int)(((float)completedBlocks / totalBlocks) * 100));
        }

        progress.Report(100);
    }

    /// <inheritdoc/>
    public void Verify(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);

        // Get blocks for verifying
        var blocks = image.GetBlocksAbsolute(128, 128);

        var totalBlocks = blocks.Count();

        var completedBlocks = 0U;

        // Prepare verify progress 
        progress.Report(0);

        // Stop write/erase
        api.StopCommand(target);

        // Init write
        api.InitWriteSize(target);

        _firstTime = true;

        // The exception filter catches only transient errors on attempts 1 and 2, which are logged
        // and retried. A transient error on attempt 3, or any non-transient error, propagates and
        // ends the verify.
        int retryCount = 3;

        foreach (var block in blocks)
        {
            var bIsDone = false;
            int currentRetryCount = 1;
            while (!bIsDone)
            {
                Exception? exception = null;
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    api.VerifyEpromBlockDan(target, block.Address, block.Data, ref _firstTime);
                }
                catch (Exception ex) when (ex.ContainsTransient() && currentRetryCount != retryCount)
                {
                    exception = ex;
                }

                if (exception == null)
                {
                    bIsDone = true;
                    completedBlocks++;
                    progress.Report((int)(((float)completedBlocks / totalBlocks) * 100));
                }
                else
                {
                    Logs.Get(Transport.PortName).Error("Transient error verifying EPROM block.", exception);
                    currentRetryCount++;
                }
            }
        }

        // Ends the active command once every block has matched.
        api.StopCommand(target);
        progress.Report(100);
    }

    /// <inheritdoc/>
    public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancellationToken)
    {
        uint size = target.Flash.FullSize;
        // The whole flash is read from address 0 and stored with relative addresses.
        return Dump(target, 0, size, DumpMode.Relative, progress, cancellationToken);
    }

    /// <inheritdoc/>
    public ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode options, Progress progress, CancellationToken cancellationToken)
    {
        uint startAddress = target.Flash.GetBankOffset(bank);
        uint size = target.Flash.GetBankSize(bank);
        return Dump(target, startAddress, size, options, progress, cancellationToken);
    }

    /// <inheritdoc/>
    public void Reset(IChip target)
    {
        var api = new DbgApi(Transport);
        api.ResetDan(target);
    }

    /// <inheritdoc/>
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
            ConfigBusReg reg = api.ReadReg<ConfigBusReg>(target, false);
            return reg.BootMode == BootMode.Eprom;
        }
        catch (Exception ex)
        {
            var log = Logs.Get(Transport.PortName);
            // Any failure to read the boot mode register is logged and reported as not internal
            // mode instead of propagating.
            log.Debug(string.Format("Read boot failed. Exception occurred:", ex));
            log.Error(string.Empty, ex);
            return false;
        }
    }

    /// <inheritdoc />
    public void Confirm(IChip target)
    {
    }

    #endregion

    #region Private

    private ImageIhexStorage Dump(IChip target, uint startAddress, uint size, DumpMode options, Progress progress, CancellationToken cancellationToken)
    {
        DbgApi api = new DbgApi(Transport);
        const uint SECTOR_SIZE = 4096;
        var dataBlocks = new List<DataBlock>();

        // Prepare read progress 
        progress.Report(0);
        api.InitWriteSize(target);

        // Read EPROM
        for (uint startOffset = 0; startOffset < size; startOffset += SECTOR_SIZE)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Read EPROM chunk
            byte[] blockBuffer = api.ReadEpromBlockDan(target, startAddress + startOffset, SECTOR_SIZE);

            // Absolute mode keeps flash addresses; relative mode stores offsets from startAddress,
            // so a bank dump starts at 0.
            uint address = options == DumpMode.Absolute ? startAddress + startOffset : startOffset;
            dataBlocks.Add(new DataBlock(address, blockBuffer));

            // Update progress
            progress.Report((int)((float)startOffset * 100 / (float)size));
        }

        // Finish
        progress.Report(100);
        var storageImage = new ImageIhexStorage(dataBlocks);
        // The blocks are wrapped in an ihex image, and the bytes within each word are reordered
        // before the image is returned.
        return storageImage.ChangeWordsByteorder();
    }
    #endregion
}
