/*
 * Drives erase, burn, verify, dump and IRAM loading of a chip over an ACMP FIFO channel, with
 * every command built as an EpromLeaf, IramLeaf or IramAPhyLeaf request, addressed with On(target)
 * and run with Execute. Each public operation except Revert opens the channel with Init and closes
 * it with Destroy in a finally block, so the channel is closed even when the operation throws or
 * is cancelled. Image data is cut into blocks whose size comes from GetBlockSize. Progress is
 * reported per block, and the cancellation token is checked before each block or poll.
 */
using System;
using System.Linq;
using System.Threading;

using Privito.Common;
using Privito.Common.Diagnostics;
using Privito.Common.Bytes;
using Privito.Common.Ihex;
using Privito.Common.Threading;
using Privito.Communication;
using Privito.Communication.Acmp;

using Privito.Images;
using Privito.Leaves;

using Privito.Discovering;
using Privito.Discovering.Acmp;
using Privito.Discovering.Hif;

namespace Privito.Programming
{
    /// <summary>
    /// The virtual Init, Destroy, StartEraseFull, CheckEraseCompleted, WriteBlock, ReadBlock and
    /// Reset members let a subclass replace single device steps while keeping the loops, progress
    /// and cleanup.
    /// </summary>
    public class AcmpProgrammingApi : IProgrammingApi
    {
        /// <summary>
        /// 3496 is a multiple of 8 (8 × 437), so a full block at the default size needs no padding
        /// in GetVa7031B0IramLoadData.
        /// </summary>
        public const int BLOCK_SIZE_DEFAULT = 3496;

        public AcmpApi AcmpApi { get; }

        /// <summary>
        /// When set, this one value replaces the default for burn, verify, load and dump alike.
        /// </summary>
        public Int32? BlockSize { get; set; }

        public String PortName { get { return AcmpApi.PortName; } }

        /// <summary>
        /// Sleep and timing come from the AcmpApi's services, so a thread and stopwatch service
        /// given to the constructor control the erase polling delays.
        /// </summary>
        private IThreadService Thread { get { return AcmpApi.Thread; } }

        private IStopwatchService Stopwatch { get { return AcmpApi.Stopwatch; } }

        public AcmpProgrammingApi(ITransport transport)
            : this(new AcmpApi(transport)) { }

        public AcmpProgrammingApi(ITransport transport, IThreadService thread, IStopwatchService stopwatch)
            : this(new AcmpApi(transport, thread, stopwatch)) { }

        public AcmpProgrammingApi(AcmpApi api)
        {
            AcmpApi = api;
        }

        /// <summary>
        /// Starts a full erase, then polls the status word until WIP clears or 240 s pass.
        /// Cancelling between polls throws after Destroy has closed the FIFO.
        /// </summary>
        public void EraseFull(IChip target, Common.Progress progress, CancellationToken cancel)
        {
            Erase(target, () => StartEraseFull(target), progress, cancel);
        }

        /// <summary>
        /// Erases one bank, the bank number as Burn gives it, with the same polling as EraseFull.
        /// </summary>
        public void EraseBank(IChip target, UInt32 bank, Progress progress, CancellationToken cancel)
        {
            // The bank is cast to Byte, so only its low 8 bits reach the device; for example, 256
            // becomes 0.
            Erase(target, () => AcmpApi.FifoVcpSet<EpromLeaf>(x => x.InitEraseBankGen3((Byte)bank)).On(target).Execute(), progress, cancel);
        }

        /// <summary>
        /// Shared by both erase kinds: it opens the channel, runs the start action, then polls
        /// CheckEraseCompleted until it returns true or the timeout passes. The timeout clock
        /// starts only after start() returns.
        /// </summary>
        private void Erase(IChip target, Action start, Progress progress, CancellationToken cancel)
        {
            progress.Report(0);

            var success = false;

            // 240000 ms timeout with a poll every 333 ms.
            var eraseTimeoutMs = 1000 * 240;
            var eraseCheckPeriodMs = 333;

            // Init is outside the try, so if it throws, Destroy is not called. A failure in
            // start() or in a poll still reaches the finally.
            Init(target);
            try
            {
                start();

                var stopwatch = Stopwatch.StartNew();

                while (stopwatch.ElapsedMilliseconds < eraseTimeoutMs)
                {
                    success = CheckEraseCompleted(target);

                    if (success)
                    {
                        break;
                    }

                    // Near the deadline, for example at 239800 ms where 239800 + 333 passes
                    // 240000, the loop polls again without sleeping, reporting progress or
                    // checking cancellation until the timeout ends it.
                    if (stopwatch.ElapsedMilliseconds + eraseCheckPeriodMs < eraseTimeoutMs)
                    {
                        // Progress grows linearly with elapsed time against the timeout: at 60000
                        // ms it is 60000 × 100 / 240000 = 25.
                        progress.Report((int)(stopwatch.ElapsedMilliseconds * 100 / eraseTimeoutMs));
                        cancel.ThrowIfCancellationRequested();
                        Thread.Sleep(eraseCheckPeriodMs);
                    }
                }
            }
            finally
            {
                // The FIFO is closed before any timeout is reported or a failure is thrown.
                Destroy(target);
            }

            // This runs even after a timeout, so 100 is reported before the exception below.
            progress.Report(100);

            if (!success)
            {
                throw new Exception(String.Format("Failed to Full Erase. Timeout {0} ms elapsed.", eraseTimeoutMs));
            }
        }

        protected virtual void StartEraseFull(IChip target)
        {
            AcmpApi.FifoVcpSet<EpromLeaf>(x => x.InitEraseFullGen3())
                   .On(target)
                   .Execute();
        }

        /// <summary>
        /// Reads the status word, turns the returned bytes into a UInt32 with ByteConverter, and
        /// treats the erase as done once the WIP flag is clear.
        /// </summary>
        protected virtual Boolean CheckEraseCompleted(IChip target)
        {
            var value = AcmpApi.FifoVcpSet<EpromLeaf>(x => x.InitReadStatus())
                               .On(target)
                               .Execute<EpromStatus>(x => (EpromStatus)ByteConverter.ToUInt32(x.Data));

            return !value.HasFlag(EpromStatus.WIP);
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var blockSize = GetBlockSize(FlashOperation.BURN);
            // The list is built once, so the count given to ProgressCounter and the blocks written
            // come from a single enumeration.
            var blocks = image.GetBlocksRelative(blockSize).ToList();
            // The bank is derived from the image for the target's family, and every block write
            // uses this one bank.
            var bankNumber = image.BankNumberFromImage(target.Family);

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count);

            Init(target);
            try
            {
                foreach (var block in blocks)
                {
                    cancel.ThrowIfCancellationRequested();
                    WriteBlock(target, bankNumber, block.Address, block.Data);
                    progressTotal.Increment();
                }
            }
            finally
            {
                Destroy(target);
            }

            progress.Report(100);
        }

        protected virtual void WriteBlock(IChip target, Byte bank, UInt32 address, Byte[] data)
        {
            AcmpApi.FifoVcpSet<EpromLeaf>(x => x.InitWrite(bank, address, data))
                   .On(target)
                   .Execute();
        }

        public void Verify(IChip target, Image image, Common.Progress progress, CancellationToken cancel)
        {
            var blockSize = GetBlockSize(FlashOperation.VERIFY);
            // The block sequence is not materialized: it is enumerated once by Count() and again
            // by the loop.
            var blocks = image.GetBlocksRelative(blockSize);
            var bankNumber = image.BankNumberFromImage(target.Family);

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count());

            Init(target);
            try
            {
                foreach (var block in blocks)
                {
                    cancel.ThrowIfCancellationRequested();
                    VerifyBlock(target, bankNumber, block.Address, block.Data);
                    progressTotal.Increment();
                }
            }
            finally
            {
                Destroy(target);
            }

            progress.Report(100);
        }

        void VerifyBlock(IChip target, Byte bank, UInt32 address, Byte[] expected)
        {
            // Reads back exactly as many bytes as the expected block. The length is cast to
            // UInt16, so the block size must stay at or below 65535 for the read to match.
            var actual = ReadBlock(target, bank, address, (UInt16)expected.Length);
            if (!expected.SequenceEqual(actual))
            {
                throw new Exception(String.Format(
                    "Verify failed at addr 0x{0:X8}. Expected: {1}\n Actual: {2}",
                    address,
                    HexString.ToHex(expected, ""),
                    HexString.ToHex(actual, "")));
            }
        }

        protected virtual byte[] ReadBlock(IChip target, Byte bank, UInt32 address, UInt16 length)
        {
            return AcmpApi.FifoVcpSet<EpromLeaf>(x => x.InitRead(bank, address, length))
                          .On(target)
                          .Execute(x => x.Data);
        }

        public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancel)
        {
            var result = new ImageIhexStorage();

            // 2 × 1024 × 1024 = 2097152 is the range split into dump blocks of blockSize.
            var blockCount = 2 * 1024 * 1024;
            var blockSize = (UInt16)GetBlockSize(FlashOperation.DUMP);
            var blocks = DumpBlock.SplitRangeByBlocks((UInt32)blockCount, blockSize);
            // Every dump read uses the fixed bank byte 0xFF, not a bank taken from an image.
            var bankNumber = (Byte)0xFF;

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Length);

            Init(target);
            try
            {
                foreach (var block in blocks)
                {
                    cancel.ThrowIfCancellationRequested();
                    var data = ReadBlock(target, bankNumber, block.Address, block.Size);
                    result.SetData(block.Address, data);
                    progressTotal.Increment();
                }
            }
            finally
            {
                Destroy(target);
            }

            return result;
        }

        public ImageIhexStorage DumpBank(IChip target, UInt32 bank, DumpMode mode, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One Init/Destroy pair spans the whole load. The chip variant chooses between the
        /// IramLeaf (A0) path and the IramAPhyLeaf (B0) path.
        /// </summary>
        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            Init(target);
            try
            {
                if (target.IsVa7031A0())
                {
                    LoadA0(target, image, progress, cancel);
                }
                else
                {
                    LoadB0(target, image, progress, cancel);
                }
            }
            finally
            {
                Destroy(target);
            }
        }

        void LoadA0(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            // Each phase resets progress to 0 with its own message, so a caller sees three
            // separate 0–100 runs: init, block writes and activate.
            progress.Report(0, "IRAM initialized");
            AcmpApi.FifoVcpSet<IramLeaf>(x => x.InitIramInit())
                   .On(target)
                   .Execute();
            progress.Report(100, "IRAM initialized");

            WriteA0(target, image, progress, cancel);

            progress.Report(0, "IRAM activated");
            AcmpApi.FifoVcpSet<IramLeaf>(x => x.InitIramActivate())
                   .On(target)
                   .Execute();
            progress.Report(100, "IRAM activated");
        }

        void WriteA0(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var maxLength = GetBlockSize(FlashOperation.LOAD);
            var blocks = image.GetBlocksRelative(maxLength).ToList();
            var blockCount = blocks.Count();

            // The bank defaults to 0 and is taken from the image only when it is a SingleImage; it
            // is then cast to Byte for each write.
            var bank = 0;
            if (image is SingleImage singleImage)
            {
                bank = (Int32)singleImage.BankNumber;
            }

            progress.Report(0, "IRAM block loaded");
            double current = 1;
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                AcmpApi.FifoVcpSet<IramLeaf>(x => x.InitIramWrite((Byte)bank, block.Address, block.Data))
                       .On(target)
                       .Execute();
                // Here current is a double, so the division is not integer. With 3 blocks,
                // progress reads 33, 66 and 100.
                progress.Report((int)((current / blockCount * 100)), "IRAM block loaded");
                ++current;
            }
        }

        void LoadB0(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            // The image must be a Gen3MultipleImage, otherwise the cast throws. Its flash header
            // gives the IRAM start address passed to the init command.
            var header = ((Gen3MultipleImage)image).FlashHeaderImage.Header;

            progress.Report(0, "IRAM initialized");
            AcmpApi.FifoVcpSet<IramAPhyLeaf>(x => x.InitIramInit(header.IramStartAddress))
                   .On(target)
                   .Execute();
            progress.Report(100, "IRAM initialized");

            WriteB0(target, image, progress, cancel);

            progress.Report(0, "IRAM activated");
            AcmpApi.FifoVcpSet<IramAPhyLeaf>(x => x.InitIramActivate())
                   .On(target)
                   .Execute();
            progress.Report(100, "IRAM activated");
        }

        void WriteB0(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var maxLength = GetBlockSize(FlashOperation.LOAD);
            var blocks = image.GetBlocksRelative(maxLength).ToList();
            var blockCount = (Double)blocks.Count();

            progress.Report(0, "IRAM block loaded");
            double current = 1;
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();

                // Each block is padded to a multiple of 8 bytes before it is written to IRAM.
                var data = GetVa7031B0IramLoadData(block);

                AcmpApi.FifoVcpSet<IramAPhyLeaf>(x => x.InitIramWrite(block.Address, data))
                       .On(target)
                       .Execute();
                progress.Report((int)((current / blockCount * 100d)), "IRAM block loaded");
                ++current;
            }
        }

        /// <summary>
        /// Opens the channel, sends the IRAM revert command, then performs a software warm reset of
        /// the target.
        /// </summary>
        public void Revert(IChip target)
        {
            Init(target);

            AcmpApi.FifoVcpSet<IramAPhyLeaf>(x => x.InitIramRevert())
                   .On(target)
                   .Execute();

            Reset(target);
        }

        public virtual void Reset(IChip target)
        {
            AcmpApi.SoftwareWarmReset(target);
        }

        public Boolean IsInternalMode(IChip target)
        {
            return false;
        }

        public void Confirm(IChip target)
        {
            // do nothing
        }

        /// <summary>
        /// The target's address must be an AcmpNetworkAddress, otherwise the cast throws. Its
        /// logical and physical parts select the FIFO that Destroy later closes.
        /// </summary>
        protected virtual void Init(IChip target)
        {
            var address = (AcmpNetworkAddress)target.Address;
            AcmpApi.FifoInit(address.LogicalAddress, address.PhysicalAddress);
        }

        protected virtual void Destroy(IChip target)
        {
            var address = (AcmpNetworkAddress)target.Address;
            AcmpApi.FifoDestroy(address.LogicalAddress, address.PhysicalAddress);
        }

        /// <summary>
        /// Any operation other than the four listed throws, rather than falling back to a default
        /// size.
        /// </summary>
        public Int32 GetBlockSize(FlashOperation operation)
        {
            switch (operation)
            {
            case FlashOperation.BURN:
            case FlashOperation.VERIFY:
            case FlashOperation.LOAD:
            case FlashOperation.DUMP:
                return BlockSize ?? BLOCK_SIZE_DEFAULT;
            default:
                throw new Exception(String.Format("Unexpected operation: {0}.", operation));
            }
        }

        /// <summary>
        /// Returns the block's own array when its length is already a multiple of 8. Otherwise it
        /// copies the data into a new array, and the added tail bytes are zero.
        /// </summary>
        public static Byte[] GetVa7031B0IramLoadData(DataBlock block)
        {
            var blockData = block.Data;

            // For example, 13 bytes give remainder 5, so the new array holds 13 + (8 − 5) = 16
            // bytes.
            var remainder = block.Data.Length % 8;
            if (remainder > 0)
            {
                blockData = new Byte[block.Data.Length + (8 - remainder)];
                Array.Copy(block.Data, 0, blockData, 0, block.Data.Length);
            }

            return blockData;
        }
    }
}
