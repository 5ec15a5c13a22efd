/*
 * Reads, writes and erases a chip's flash over a HIF1 transport. Each operation builds its own
 * Hif1Api on the shared Transport, so the only state kept between calls is the UseSmartBurn flag.
 * Burn writes 128-byte blocks one 4-byte word at a time, while FastBurn streams whole sector-sized
 * blocks. SafeBurn chains EraseBank, which opens a safe-burn session when the chip supports it,
 * then Burn and a validation command. Verify skips the firmware validity word, and Dump of a
 * non-zero bank inserts 0xFF bytes at that word. Progress runs from 0 to 100, and cancellation is
 * checked between blocks or wait steps.
 */
namespace Privito.Programming
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Privito.Common;
    using Privito.Common.Ihex;
    using Privito.Communication;
    using Privito.Communication.Hif1;
    using Privito.Communication.Utils;
    using Privito.Discovering;
    using Privito.Discovering.Hif1;
    using Privito.Images;

    public class Hif1ProgrammingApi : IProgrammingApi
    {
        /// <summary>
        /// Total fixed wait after an erase command, 2000 + 5000 = 7000 ms. Erase waits this long
        /// without asking the chip for its status.
        /// </summary>
        private const int HIF_TIME_WAIT_ERASE_MS = 2000 + 5000;

        private const int HIF_TIME_WAIT_START_SAFEBURN_MS = 1000;

        private const int HIF_TIME_WAIT_AFTER_VALIDCOMMAND_MS = 1000;

        /// <summary>
        /// When true, Burn and FastBurn drop blocks that are entirely 0xFF before writing. Verify
        /// does not filter, so it still reads back every block.
        /// </summary>
        public bool UseSmartBurn { get; set; }

        public ITransport Transport { get; private set; }

        public Hif1ProgrammingApi(ITransport transport)
        {
            Transport = transport;
        }

        /// <summary>
        /// Unlike EraseBank, this never sends SafeBurnStartCommand.
        /// </summary>
        public void EraseFull(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            Erase(target, progress, cancellationToken);
        }

        public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);
            if (api.SafeBurnSupported(target))
            {
                // Any non-zero bank starts the session with IsSafe true; bank 0 sends the same
                // command with IsSafe false.
                api.RunCommand<SafeBurnStartCommand>(target, c => c.IsSafe = (bank != 0));
                System.Threading.Thread.Sleep(HIF_TIME_WAIT_START_SAFEBURN_MS);
            }

            Erase(target, progress, cancellationToken);
        }

        private void Erase(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);
            progress.Report(0);
            api.RunCommand<EpromEraseCommand>(target);
            // Only a timed wait with progress and cancellation; no status is read from the chip.
            WaitChipIsReady(HIF_TIME_WAIT_ERASE_MS, progress, cancellationToken);
            progress.Report(100);
        }

        private void WaitChipIsReady(uint waitTimeMs, Progress progress, CancellationToken cancellationToken)
        {
            var sw = new Stopwatch();
            sw.Start();
            long startTime = sw.ElapsedMilliseconds;
            // The wait is split into about 100 sleeps. For the 7000 ms erase, step = 7000 / 100 +
            // 1 = 71 ms.
            int step = ((int)waitTimeMs / 100 + 1);

            while (sw.ElapsedMilliseconds - startTime < waitTimeMs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Elapsed / step stays just under 100 (7000 / 71 ≈ 98), so the final 100 is left
                // to the caller's Report.
                progress.Report((int)(sw.ElapsedMilliseconds - startTime) / step);
                System.Threading.Thread.Sleep(step);
            }

            sw.Stop();
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);

            // Verify splits the image the same way, so it reads back the same addresses that are
            // written here.
            var blocks = image.GetBlocksAbsolute(128, 128).ToList();

            // smart burning
            if (UseSmartBurn)
            {
                blocks = SmartBurn.FilterBurnBlocks(blocks);
            }

            var count = blocks.Count;
            var burnCounter = 0u;
            progress.Report(0);
            foreach (var block in blocks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                BurnEpromBlock(api, target, block.Address, block.Data);
                burnCounter++;
                // Float division avoids integer truncation to 0. For example, 3 of 4 blocks
                // reports 75. An empty list never enters the loop.
                progress.Report((int)((float)burnCounter / count * 100));
            }

            progress.Report(100);
        }

        /// <summary>
        /// Fast burn
        /// </summary>
        /// <param name="target">target details</param>
        /// <param name="image">hex to burn</param>
        /// <param name="progress">progress</param>
        /// <param name="cancellationToken">cancellation token</param>
        public void FastBurn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);
            // Blocks are one sector long, and each one is sent as a single FastBurn payload.
            var blocks = image.GetBlocksAbsolute((int)EPROM_PARAMETERS.SECTOR_SIZE, (int)EPROM_PARAMETERS.SECTOR_SIZE).ToList();
            if (UseSmartBurn)
            {
                blocks = SmartBurn.FilterBurnBlocks(blocks);
            }

            var count = blocks.Count;
            var burnCounter = 0u;
            progress.Report(0);
            foreach (var block in blocks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                burnCounter++;
                // Each block gets its own set-address command, but the stop command is sent only
                // once, after the last block.
                api.RunCommand<EpromWriteFastSetAddressCommand>(target, c => c.Address = block.Address);
                // True when at least one full sector remains between the block address and
                // FLASH_SIZE_128KB. Only then is a short block padded to a full sector.
                bool needToExtendBlock = ((EPROM_PARAMETERS.FLASH_SIZE_128KB - block.Address) >= EPROM_PARAMETERS.SECTOR_SIZE);
                FastBurnEpromBlock(api, block.Data, needToExtendBlock);
                progress.Report((int)((float)burnCounter / count * 100));
            }

            api.RunCommand<EpromWriteStopCommand>(target);
            progress.Report(100);
        }

        /// <summary>
        /// When extending, the block is copied into a SECTOR_SIZE array and the tail past the data
        /// is filled with 255, so the chip receives a full sector. Otherwise the data is sent as it
        /// is.
        /// </summary>
        private void FastBurnEpromBlock(Hif1Api api, byte[] hexContent, bool needToExtendBlock = true)
        {
            if (needToExtendBlock)
            {
                byte[] contentExtended = new byte[EPROM_PARAMETERS.SECTOR_SIZE];
                Buffer.BlockCopy(hexContent, 0, contentExtended, 0, hexContent.Length);

                // padding until end content to 255
                if (hexContent.Length < EPROM_PARAMETERS.SECTOR_SIZE)
                {
                    for (int j = hexContent.Length; j < EPROM_PARAMETERS.SECTOR_SIZE; j++)
                    {
                        contentExtended[j] = 255;
                    }
                }

                api.FastBurn(contentExtended);
            }
            else
            {
                api.FastBurn(hexContent);
            }
        }

        private void BurnEpromBlock(Hif1Api api, IChip target, uint address, byte[] data)
        {
            api.RunCommand<EpromWriteSetAddressCommand>(target, c => c.Address = address);
            // Data goes out in 4-byte words. A 128-byte block therefore takes 32 EpromWriteCommand
            // calls between the set-address and stop commands.
            int size = 4;

            byte[] buffer = new byte[size];
            int offset = 0;
            while (offset < data.Length)
            {
                Buffer.BlockCopy(data, offset, buffer, 0, size);
                // The same 4-byte buffer is refilled and sent on every pass.
                api.RunCommand<EpromWriteCommand>(target, buffer);
                offset += size;
            }

            // Every block is closed with its own stop command, unlike FastBurn.
            api.RunCommand<EpromWriteStopCommand>(target);
        }

        /// <summary>
        /// Reads back the same 128-byte absolute blocks that Burn writes; the first mismatch
        /// throws.
        /// </summary>
        public void Verify(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);
            var blocks = image.GetBlocksAbsolute(128, 128).ToList();
            // Counts blocks against blocks.Count to report progress in between the explicit 0 and
            // 100.
            var progressTotal = new ProgressCounter(progress, blocks.Count);
            progress.Report(0);
            foreach (var block in blocks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each block opens a read session at its address and closes it after the compare,
                // so a throw from VerifyEpromBlock leaves the session without its stop command.
                api.RunCommand<EpromReadSetAddressCommand>(target, c => c.Address = block.Address);
                VerifyEpromBlock(api, target, block.Data, block.Address);
                api.RunCommand<EpromReadStopCommand>(target);
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        /// <summary>
        /// Burns the image's bank (EraseBank with a non-zero bank starts the safe burn), then asks
        /// the chip to validate the new firmware.
        /// </summary>
        public void SafeBurn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            // The bank number comes from the image and the chip family. A non-zero result makes
            // EraseBank start the session with IsSafe set.
            EraseBank(target, image.BankNumberFromImage(target.Family), progress, cancellationToken);
            Burn(target, image, progress, cancellationToken);
            // Sent only after the whole image is burned, followed by a fixed 1000 ms wait.
            new Hif1Api(Transport).RunCommand<SafeBurnStartValidationCommand>(target);
            System.Threading.Thread.Sleep(HIF_TIME_WAIT_AFTER_VALIDCOMMAND_MS);
        }

        private void VerifyEpromBlock(Hif1Api api, IChip target, byte[] data, uint address)
        {
            int size = 4;
            byte[] buffer = new byte[size];
            // Tracks the absolute flash address of the current word, starting at the block address
            // and advancing by 4 with offset.
            uint currentAddress = address;

            int offset = 0;
            while (offset < data.Length)
            {
                Buffer.BlockCopy(data, offset, buffer, 0, size);
                // Each read returns the next 4-byte word from the address set by the caller's
                // EpromReadSetAddressCommand.
                var c = api.RunCommand<EpromReadCommand>(target);

                // The word at FW_VALIDITY_BYTES_ADDRESS is read but never compared, so it can hold
                // any value without failing the check.
                if (currentAddress != AyalonSBHeaderParams.FW_VALIDITY_BYTES_ADDRESS)
                {
                    if (!c.Data.SequenceEqual(buffer))
                    {
                        // Expected and actual are shown as 32-bit values packed from the 4-byte
                        // buffers. The message is logged on the port's logger and then thrown,
                        // which stops at the first mismatch.
                        var msg = $"Verify failed at address: 0x{currentAddress:X8}  Expected: 0x{Packer.GetUInt32(buffer, 0):X8}  Actual: 0x{Packer.GetUInt32(c.Data, 0):X8}";
                        Logs.Get(api.PortName).Warn(msg);
                        throw new Exception(msg);
                    }
                }

                currentAddress += (uint)size;
                offset += size;
            }
        }

        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            return Dump(target, 0, DumpMode.Relative, progress, cancellationToken);
        }

        public ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancellationToken)
        {
            return Dump(target, bank, mode, progress, cancellationToken);
        }

        private ImageIhexStorage Dump(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancellationToken)
        {
            var api = new Hif1Api(Transport);
            // Size and start address both come from the chip's flash layout for the given bank.
            uint size = target.Flash.GetBankSize(bank);
            uint address = target.Flash.GetBankOffset(bank);
            var image = new ImageIhexStorage();

            progress.Report(0);

            byte[] buffer = new byte[EPROM_PARAMETERS.SECTOR_SIZE];
            // Offset within the bank. It grows by one sector per read until it reaches the bank
            // size.
            uint currentAddress = 0;

            while (currentAddress < size)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // read block
                api.ReadEpromBlock(target, address + currentAddress, ref buffer);

                // save raw data to image
                uint epromAddress = mode == DumpMode.Absolute ? (address + currentAddress) : currentAddress;
                // Absolute mode keys the data by flash address, and Relative mode by offset in the
                // bank. For example, with bank offset 0x10000 and offset 0x80, the keys are
                // 0x10080 and 0x80.
                image.SetData(epromAddress, buffer);

                // Multiplying before dividing keeps the percentage from rounding down to 0 for
                // every block but the last.
                progress.Report((int)(currentAddress * 100 / size));
                currentAddress += EPROM_PARAMETERS.SECTOR_SIZE;
            }

            // for safeburn - image saving the extra 4 Bytes that are padded (0xFF) when writing ..
            if (bank != 0)
            {
                // setting the last 4 bytes to 0Xff - concern the extra 4 bytes added when writing the FW.
                // In order for the dump file to have these as well, we add them manually to the dump file
                uint fwValitityBytesStart = AyalonSBHeaderParams.FW_VALIDITY_BYTES_ADDRESS & 0xFFFF;
                // In absolute mode the base here is the bank offset, the same base used for the
                // data above.
                uint epromAddress = (uint)(mode == DumpMode.Absolute ? address : 0) + fwValitityBytesStart;
                // Four 0xFF bytes are placed at the validity word. The address is its low 16 bits,
                // plus the bank offset in Absolute mode or plus 0 in Relative mode.
                image.SetData(epromAddress, new byte[4] { 255, 255, 255, 255 });
            }

            progress.Report(100);

            return image;
        }

        public void Reset(IChip target)
        {
            var api = new Hif1Api(Transport);
            // The call blocks for a further 1100 ms after the reset command before returning.
            api.RunCommand<global::Privito.Discovering.Hif1.Reset>(target);

            // Wait about 1 second until finishing reset
            System.Threading.Thread.Sleep(1100);
        }

        public void Revert(IChip target)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always reports that internal mode is off.
        /// </summary>
        public bool IsInternalMode(IChip target)
        {
            return false;
        }

        /// <summary>
        /// Intentionally does nothing.
        /// </summary>
        public void Confirm(IChip target)
        {
            // Not relevant for ECO-4
        }
    }
}
