using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Images;
using Privito.Leaves;

namespace Privito.Programming
{
    /// <summary>
    /// Programs the flash through the EPROM leaf with HIF Set requests over VCP, the same commands
    /// AcmpProgrammingApi sends through the ACMP FIFO. Bank 0xFF addresses the whole flash; any
    /// other bank number addresses offsets inside that bank. Reads are Set requests too, and the
    /// reply carries the data read.
    /// </summary>
    public class VcpProgrammingApi : IProgrammingApi
    {
        /// <summary>
        /// Used for burn, verify, load and dump when BlockSize is left null.
        /// </summary>
        public const int BLOCK_SIZE_DEFAULT = 1024;

        private const byte FullFlashBank = 0xFF;

        private const int EraseTimeoutMs = 1000 * 240;
        private const int EraseCheckPeriodMs = 333;

        public HifApi HifApi { get; }

        /// <summary>
        /// Where the EPROM leaf lives; ITE chips keep it at LeafAddresses.IteEprom.
        /// </summary>
        public LeafAddress EpromLeafAddress { get; set; } = LeafAddresses.Eprom;

        /// <summary>
        /// Skips blocks that hold only 0xFF, which an erased flash already reads as.
        /// </summary>
        public bool UseSmartBurn { get; set; }

        public int? BlockSize { get; set; }

        /// <summary>
        /// After an erase the EPROM status is polled until the write-in-progress flag clears.
        /// Without polling an erase ends with the chip's reply to the erase request.
        /// </summary>
        public bool PollingEnabled { get; set; } = true;

        public VcpProgrammingApi(ITransport vcpTransport)
            : this(new HifApi(vcpTransport)) { }

        public VcpProgrammingApi(HifApi api)
        {
            HifApi = api;
        }

        public void EraseFull(IChip target, Progress progress, CancellationToken cancel = default)
        {
            Erase(target, FullFlashBank, progress, cancel);
        }

        public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancel = default)
        {
            Erase(target, (byte)bank, progress, cancel);
        }

        private void Erase(IChip target, byte bank, Progress progress, CancellationToken cancel)
        {
            progress.Report(0);
            // Each generation has its own form of the erase request.
            HifApi.Set<EpromLeaf>(x =>
            {
                if (target.Family.IsHdbtGen1()) x.InitEraseBankAyalon(bank);
                else if (target.Family.IsHdbtGen2()) x.InitEraseBank(bank);
                else x.InitEraseBankGen3(bank, EpromLeafAddress);
            }).On(target).Execute();
            WaitEpromReady(target, progress, cancel);
            progress.Report(100);
        }

        /// <summary>
        /// Erases runs of sectors inside one bank: a sector count from a start address each.
        /// </summary>
        public void EraseSectors(IChip target, byte bank, SectorsBlockInfo[] sectors, Progress progress, CancellationToken cancel = default)
        {
            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, sectors.Length);
            foreach (var sectorsBlock in sectors)
            {
                cancel.ThrowIfCancellationRequested();
                HifApi.Set<EpromLeaf>(x => x.InitEraseSectors(bank, (ushort)sectorsBlock.SectorsCount, sectorsBlock.StartAddress)).On(target).Execute();
                WaitEpromReady(target, new Progress(), cancel);
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        /// <summary>
        /// Erases only the sectors the image covers, in the bank the image goes to.
        /// </summary>
        public void EraseSmart(IChip target, Progress progress, CancellationToken cancel, Image image)
        {
            var map = new FlashSectorMap(new ImageStorageAdapter(image.Storage), target.Flash.SectorSize);
            EraseSectors(target, image.BankNumberFromImage(target.Family), map.GetBlocks().ToArray(), progress, cancel);
        }

        private void WaitEpromReady(IChip target, Progress progress, CancellationToken cancel)
        {
            if (!PollingEnabled)
            {
                return;
            }

            var stopwatch = HifApi.Stopwatch.StartNew();
            while (ReadStatus(target).HasFlag(EpromStatus.WIP))
            {
                if (stopwatch.ElapsedMilliseconds > EraseTimeoutMs)
                {
                    throw new Exception($"Failed to erase. Timeout {EraseTimeoutMs} ms elapsed.");
                }

                // The share of the timeout used, as AcmpProgrammingApi reports it.
                progress.Report((int)(stopwatch.ElapsedMilliseconds * 100 / EraseTimeoutMs));
                cancel.ThrowIfCancellationRequested();
                HifApi.Thread.Sleep(EraseCheckPeriodMs);
            }
        }

        public EpromStatus ReadStatus(IChip target)
        {
            return HifApi.Set<EpromLeaf>(x => x.InitReadStatus(EpromLeafAddress))
                         .On(target)
                         .Execute(x => (EpromStatus)ByteConverter.ToUInt32(x.Data));
        }

        /// <summary>
        /// Writes the image in relative blocks into the bank derived from the image and the chip
        /// family; a multi-bank image goes to bank 0xFF, at its own addresses.
        /// </summary>
        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var blocks = image.GetBlocksRelative(GetBlockSize()).ToList();
            if (UseSmartBurn)
            {
                blocks = SmartBurn.FilterBurnBlocks(blocks);
            }

            var bank = image.BankNumberFromImage(target.Family);

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count);
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                HifApi.Set<EpromLeaf>(x => x.InitWrite(bank, block.Address, block.Data, EpromLeafAddress)).On(target).Execute();
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        /// <summary>
        /// Ayalon safe burn: the chip is told which bank the new firmware goes to, that bank is
        /// erased and burned, then the chip validates the firmware.
        /// </summary>
        public void SafeBurnAyalon(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var bank = image.BankNumberFromImage(target.Family);
            HifApi.Set<EpromLeaf>(x => x.InitStartSafeBurn(bank)).On(target).Execute();
            HifApi.Set<EpromLeaf>(x => x.InitEraseBankAyalon(bank)).On(target).Execute();
            WaitEpromReady(target, new Progress(), cancel);
            Burn(target, image, progress, cancel);
            HifApi.Set<EpromLeaf>(x => x.InitStartFwValidation()).On(target).Execute();
        }

        /// <summary>
        /// Reads back the blocks Burn writes; the first mismatch throws.
        /// </summary>
        public void Verify(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var blocks = image.GetBlocksRelative(GetBlockSize()).ToList();
            var bank = image.BankNumberFromImage(target.Family);

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count);
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                var actual = ReadBlock(target, bank, block.Address, (ushort)block.Data.Length);
                if (!block.Data.SequenceEqual(actual))
                {
                    throw new Exception(string.Format(ProgrammingMessages.VerifyFailedAt, block.Address, HexString.ToHex(block.Data, ""), HexString.ToHex(actual, "")));
                }

                progressTotal.Increment();
            }

            progress.Report(100);
        }

        /// <summary>
        /// The chip checks each bank of the image itself, against the checksum in the bank. The
        /// reply to the EPROM leaf's FastVerify request is the FastVerifyStatus (4 bytes), the bank
        /// number (1 byte) and the firmware bytes of the bank (8 bytes); the request is repeated
        /// while the status is InProgress.
        /// </summary>
        public void FastVerify(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var banks = image is MultipleImage multiple ? multiple.Images : new List<SingleImage> { (SingleImage)image };

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, banks.Count);
            foreach (var bankImage in banks)
            {
                var bank = (byte)bankImage.BankNumber;
                byte[] reply;
                FastVerifyStatus status;
                while (true)
                {
                    cancel.ThrowIfCancellationRequested();
                    reply = HifApi.Set<EpromLeaf>(x => x.InitFastVerify(bank)).On(target).Execute(x => x.Data);
                    status = (FastVerifyStatus)ByteConverter.ToUInt32(reply);
                    if (status != FastVerifyStatus.InProgress)
                    {
                        break;
                    }

                    HifApi.Thread.Sleep(EraseCheckPeriodMs);
                }

                if (reply[4] != bank)
                {
                    throw new FastVerifyUnexpectedBankException(bank, reply[4]);
                }

                var firmware = reply.Skip(5).Take(8).ToArray();
                if (!firmware.SequenceEqual(bankImage.Firmware.Bytes))
                {
                    throw new FastVerifyUnexpectedFwVersionException(bankImage.Firmware.Bytes, firmware);
                }

                if (status != FastVerifyStatus.Success)
                {
                    throw new FastVerifyFailedException();
                }

                progressTotal.Increment();
            }

            progress.Report(100);
        }

        /// <summary>
        /// Loads the image into IRAM and runs it: init, the blocks, then activate.
        /// </summary>
        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            progress.Report(0, "IRAM initialized");
            HifApi.Set<IramLeaf>(x => x.InitIramInit()).On(target).Execute();
            progress.Report(100, "IRAM initialized");

            Write(target, image, progress, cancel);

            progress.Report(0, "IRAM activated");
            HifApi.Set<IramLeaf>(x => x.InitIramActivate()).On(target).Execute();
            progress.Report(100, "IRAM activated");
        }

        /// <summary>
        /// Writes the image's blocks into IRAM; bank stays 0 unless the image is a SingleImage.
        /// </summary>
        public void Write(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var blocks = image.GetBlocksRelative(GetBlockSize()).ToList();
            var bank = (byte)((image as SingleImage)?.BankNumber ?? 0);

            progress.Report(0, "IRAM block loaded");
            double current = 1;
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                HifApi.Set<IramLeaf>(x => x.InitIramWrite(bank, block.Address, block.Data)).On(target).Execute();
                progress.Report((int)(current / blocks.Count * 100), "IRAM block loaded");
                ++current;
            }
        }

        public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancel)
        {
            var storage = new ImageIhexStorage();
            DumpFull(target, storage, progress, cancel);
            return storage;
        }

        public void DumpFull(IChip target, ImageStorage storage, Progress progress, CancellationToken cancel = default)
        {
            Dump(target, storage, FullFlashBank, GetFlash(target).FullSize, DumpMode.Relative, progress, cancel);
        }

        public ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancel)
        {
            var storage = new ImageIhexStorage();
            DumpBank(target, storage, bank, mode, progress, cancel);
            return storage;
        }

        public void DumpBank(IChip target, ImageStorage storage, uint bank, DumpMode mode, Progress progress, CancellationToken cancel = default)
        {
            Dump(target, storage, (byte)bank, GetFlash(target).GetBankSize(bank), mode, progress, cancel);
        }

        /// <summary>
        /// The target's flash layout; when it has no banks, the layout the chip reports over HIF,
        /// read as discovery reads it (Gen3 chips with the bank sizes of their flash header).
        /// </summary>
        private IFlash GetFlash(IChip target)
        {
            if (target.Flash.Banks.Any())
            {
                return target.Flash;
            }

            return target.Family.IsHdbtGen3() ? ChipDiscoverer.BuildGen3FlashInfo(HifApi, target) : HifApi.GetFlashInfo(target);
        }

        /// <summary>
        /// Reads size bytes of a bank into storage; Absolute mode places them at the bank's offset.
        /// </summary>
        public void Dump(IChip target, ImageStorage storage, byte bank, uint size, DumpMode mode, Progress progress, CancellationToken cancel = default)
        {
            var offset = mode == DumpMode.Absolute && bank != FullFlashBank ? target.Flash.GetBankOffset(bank) : 0;
            var blocks = DumpBlock.SplitRangeByBlocks(size, (ushort)GetBlockSize());

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Length);
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                storage.SetData(offset + block.Address, ReadBlock(target, bank, block.Address, block.Size));
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        private byte[] ReadBlock(IChip target, byte bank, uint address, ushort length)
        {
            return HifApi.Set<EpromLeaf>(x => x.InitRead(bank, address, length, EpromLeafAddress))
                         .On(target)
                         .Execute(x => x.Data);
        }

        public void Reset(IChip target)
        {
            HifApi.StartReset(target);
        }

        public void Revert(IChip target)
        {
            throw new NotSupportedException();
        }

        public bool IsInternalMode(IChip target)
        {
            return false;
        }

        public void Confirm(IChip target)
        {
        }

        private int GetBlockSize()
        {
            return BlockSize ?? BLOCK_SIZE_DEFAULT;
        }
    }
}
