/*
 * Programs an EEPROM behind the target, selected by EepromAddress, through AcmpApi's Va7031 EEPROM
 * calls rather than FIFO commands. Burn, Verify and DumpFull each start by calling
 * InitVa7031Eeprom with the target's logical and physical address and the EEPROM address. They
 * then walk the blocks, checking cancellation before each block and counting progress per block.
 * There is no Init/Destroy pair around these operations. Erase, load, revert and per-bank dump
 * throw NotSupportedException.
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

using Privito.Discovering;
using Privito.Discovering.Acmp;
using Privito.Discovering.Hif;

namespace Privito.Programming
{
    /// <summary>
    /// Block size, EEPROM address and the underlying AcmpApi are the only settings. Every read and
    /// write is addressed by target address plus EepromAddress.
    /// </summary>
    public class AcmpVa7031EepromProgrammingApi : IProgrammingApi
    {
        /// <summary>
        /// With no BlockSize set, every burn, verify and dump block is 256 bytes.
        /// </summary>
        public const int BLOCK_SIZE_DEFAULT = 256;

        /// <summary>
        /// Passed to every init, read and write call, so changing it redirects all EEPROM traffic
        /// of this instance.
        /// </summary>
        public Byte EepromAddress { get; set; } = 0x50;

        public AcmpApi AcmpApi { get; }

        public Int32? BlockSize { get; set; }

        public String PortName { get { return AcmpApi.PortName; } }

        private IThreadService Thread { get { return AcmpApi.Thread; } }

        public AcmpVa7031EepromProgrammingApi(ITransport transport)
            : this(new AcmpApi(transport)) { }

        public AcmpVa7031EepromProgrammingApi(ITransport transport, IThreadService thread, IStopwatchService stopwatch)
            : this(new AcmpApi(transport, thread, stopwatch)) { }

        public AcmpVa7031EepromProgrammingApi(AcmpApi api)
        {
            AcmpApi = api;
        }

        public void EraseFull(IChip target, Common.Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void EraseBank(IChip target, UInt32 bank, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            // The target's address must be an AcmpNetworkAddress, otherwise the cast throws. The
            // EEPROM is initialized before the block count is even computed.
            var address = (AcmpNetworkAddress)target.Address;
            AcmpApi.InitVa7031Eeprom(address.LogicalAddress, address.PhysicalAddress, EepromAddress);

            var blockSize = GetBlockSize(FlashOperation.BURN);
            // Blocks are materialized once, so the count and the writes share one enumeration.
            var blocks = image.GetBlocksRelative(blockSize).ToList();

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count);

            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                AcmpApi.WriteVa7031Eeprom(address.LogicalAddress, address.PhysicalAddress, EepromAddress, block.Address, block.Data);
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        public void Verify(IChip target, Image image, Common.Progress progress, CancellationToken cancel)
        {
            var address = (AcmpNetworkAddress)target.Address;
            AcmpApi.InitVa7031Eeprom(address.LogicalAddress, address.PhysicalAddress, EepromAddress);

            var blockSize = GetBlockSize(FlashOperation.VERIFY);
            // The block sequence is not materialized: it is enumerated once by Count() and again
            // by the loop.
            var blocks = image.GetBlocksRelative(blockSize);

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count());

            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                VerifyBlock(address, block.Address, block.Data);
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        void VerifyBlock(AcmpNetworkAddress target, UInt32 address, Byte[] expected)
        {
            // Reads exactly the expected block's length, passed as UInt32, and throws on the first
            // mismatching block with both byte sequences in hex.
            var actual = AcmpApi.ReadVa7031Eeprom(target.LogicalAddress, target.PhysicalAddress, EepromAddress, address, (UInt32)expected.Length);
            if (!expected.SequenceEqual(actual))
            {
                throw new Exception(String.Format(
                    "Verify failed at addr 0x{0:X8}. Expected: {1}\n Actual: {2}",
                    address,
                    HexString.ToHex(expected, ""),
                    HexString.ToHex(actual, "")));
            }
        }

        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancel)
        {
            var address = (AcmpNetworkAddress)target.Address;
            AcmpApi.InitVa7031Eeprom(address.LogicalAddress, address.PhysicalAddress, EepromAddress);

            var result = new ImageIhexStorage();

            // 128 × 1024 = 131072 is the range split into dump blocks. Each read uses the block's
            // own address and size.
            var blockCount = 128 * 1024;
            // The block size is cast to UInt16, so a BlockSize above 65535 would wrap.
            var blockSize = (UInt16)GetBlockSize(FlashOperation.DUMP);
            var blocks = DumpBlock.SplitRangeByBlocks((UInt32)blockCount, blockSize).ToArray();

            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Length);

            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                var data = AcmpApi.ReadVa7031Eeprom(address.LogicalAddress, address.PhysicalAddress, EepromAddress, block.Address, block.Size);
                result.SetData(block.Address, data);
                progressTotal.Increment();
            }

            return result;
        }

        public ImageIhexStorage DumpBank(IChip target, UInt32 bank, DumpMode mode, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void Reset(IChip target)
        {
            AcmpApi.SoftwareWarmReset(target);
        }

        public void Revert(IChip target)
        {
            throw new NotSupportedException();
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
        /// Any operation other than the four listed throws. All four share BlockSize or the
        /// 256-byte default.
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
    }
}
