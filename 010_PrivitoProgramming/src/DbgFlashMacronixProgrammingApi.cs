using System;
using System.Diagnostics;
using System.Threading;
using Privito.Common;
using Privito.Communication.Dbg;
using Privito.Discovering;
using Privito.Discovering.Dbg;
using Privito.Programming.Dbg;

namespace Privito.Programming;

/// <summary>
/// Base class for chips with EEPROM on Dbg port
/// </summary>
public abstract class DbgFlashMacronixProgrammingApi
{
    /// <summary>
    /// Wait until flash is ready after sector erasure.
    /// </summary>
    /// <param name="target">Chip target</param>
    /// <param name="minTimeoutMS">Minimum expected time of the operation</param>
    /// <param name="maxTimeoutMS">Maximum time to wait</param>
    /// <param name="api">Api instance</param>
    /// <param name="progress">Erasing progress. Not required</param>
    /// <param name="cancellationToken">Pass cancellation token if the operation needs to be cancelable.</param>
    protected void WaitUntilFlashIsReady(IChip target, int minTimeoutMS, int maxTimeoutMS, DbgApi api, Progress progress, CancellationToken cancellationToken)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        long startTimeMs = sw.ElapsedMilliseconds;
        uint value = 0;
        bool bResult = true;

        // Wait flash ready
        api.PrepareCommand(target, EpromCommand.RDSR);
        api.StartCommand(target, EpromCommand.RDSR, 0);

        // The loop ends on timeout or on the first ready status, whichever comes first.
        while ((sw.ElapsedMilliseconds - startTimeMs) < maxTimeoutMS)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (progress != null)
            {
                // Update progress
                progress.Report((int)(sw.ElapsedMilliseconds - startTimeMs) / 1000);
            }

            // Read eeprom status
            value = api.ReadReg<EepromDataReadReg>(target).Value;

            // Is ready 
            if ((value & 0x1) == 0x0)
            {
                if ((sw.ElapsedMilliseconds - startTimeMs) >= minTimeoutMS)
                {
                    break;
                }

                // A ready status before the minimum time is taken as a failed operation.
                bResult = false;
                break;
            }
        }

        // If the timeout passed with the busy bit still set, the wait fails.
        if ((value & 0x1) == 0x1)
        {
            bResult = false;
        }

        // The status command is stopped before throwing, so a failed wait still leaves the command
        // closed.
        api.StopCommand(target);
        sw.Stop();
        if (!bResult)
        {
            // Cancellation still throws OperationCanceledException from the loop and skips the
            // stop command.
            throw new Exception("Erase operation failed");
        }

    }

    private void EraseSingleSectorOrBlock(DbgApi api, IChip target, uint address, CancellationToken cancellationToken)
    {
        api.WriteEnable(target);
        api.PrepareCommand(target, EpromCommand.SE);
        api.StartCommand(target, EpromCommand.SE, address);
        api.StopCommand(target);
        // A sector erase has no minimum time and may take up to 3000 ms.
        WaitUntilFlashIsReady(target, 0, 3000, api, null, cancellationToken);
    }

    /// <summary>
    /// Erase block by sectors and blocks
    /// </summary>
    /// <param name="api">Api instance</param>
    /// <param name="target">Chip target</param>
    /// <param name="startAddress">Start address</param>
    /// <param name="chunkSize">Erase unit: sector/block size</param>
    /// <param name="sizeInBytes">Erase block size in bytes</param>
    /// <param name="cancellationToken">Pass cancellation token if the operation needs to be cancelable.</param>
    protected void EraseBlock(DbgApi api, IChip target, uint startAddress, uint chunkSize, uint sizeInBytes, CancellationToken cancellationToken)
    {
        // erase block by sector and blocks
        uint address = startAddress;

        // erase first sector if don't start with the beginning of the sector
        if (address % chunkSize != 0)
        {
            EraseSingleSectorOrBlock(api, target, address, cancellationToken);
            // Moves the address up to the next sector boundary; for a start of 5000 with 4096-byte
            // sectors it becomes 8192.
            address += chunkSize - address % chunkSize;
        }

        // The end address is rounded down to a sector boundary; for start 5000 and size 9000 the
        // end is 12288 and the loop erases the sector at 8192.
        uint endAddress = startAddress + sizeInBytes - (startAddress + sizeInBytes) % chunkSize;

        for (; address < endAddress; address += chunkSize)
        {
            EraseSingleSectorOrBlock(api, target, address, cancellationToken);
        }

        // erase last sector if the block doesn't end on a sector boundary
        if ((startAddress + sizeInBytes) % chunkSize != 0)
        {
            EraseSingleSectorOrBlock(api, target, address, cancellationToken);
        }
    }
}
