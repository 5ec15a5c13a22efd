/*
 * Programs the EEPROM of a VA7031-type chip over ACMP. Burn writes an image chunk by chunk, Verify
 * reads each chunk back and compares it, and DumpFull reads a fixed range into Intel HEX storage.
 * All EEPROM traffic goes through the wrapped AcmpApi, addressed by the target's logical and
 * physical address plus EepromAddress. GetBlockSize supplies the chunk size for every supported
 * operation, so setting BlockSize changes burn, verify and dump granularity together. Erase, load
 * and bank dump throw NotSupportedException.
 */
using System;
using System.Linq;
using System.Threading;
using Privito.Common;
using Privito.Common.Threading;
using Privito.Communication.Acmp;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Acmp;
using Privito.Discovering.Hif;
using Privito.Images;

namespace Privito.Programming
{
    public class AcmpVa7031ProgrammingApi : IProgrammingApi
    {
        /// <summary>
        /// Chunk size used whenever BlockSize is left null.
        /// </summary>
        public const int BLOCK_SIZE_DEFAULT = 256;

        /// <summary>
        /// Address of on-chip EEPROM (1010000)
        /// </summary>
        public byte EepromAddress { get; set; } = 0x50;   //0x50 = 80 = 1010000

        public AcmpApi AcmpApi { get; }

        public string PortName => AcmpApi.PortName;

        private IThreadService Thread => AcmpApi.Thread;

        /// <summary>
        /// Optional override of the chunk size; null falls back to BLOCK_SIZE_DEFAULT.
        /// </summary>
        public int? BlockSize { get; set; }

        public AcmpVa7031ProgrammingApi(ITransport transport)
            : this(new AcmpApi(transport))
        {
        }

        public AcmpVa7031ProgrammingApi(ITransport transport, IThreadService thread, Privito.Common.Diagnostics.IStopwatchService stopwatch)
            : this(new AcmpApi(transport, thread, stopwatch))
        {
        }

        public AcmpVa7031ProgrammingApi(AcmpApi api)
        {
            AcmpApi = api;
        }

        public void EraseFull(IChip target, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            // The cast throws InvalidCastException unless the target's address is an
            // AcmpNetworkAddress.
            var addr = (AcmpNetworkAddress)target.Address;
            int chunkSize = GetBlockSize(FlashOperation.BURN);
            // The chunks are materialised so the progress total and the write loop use the same
            // list.
            var chunks = image.GetBlocksRelative(chunkSize).ToList();

            progress.Report(0);
            var progressCounter = new ProgressCounter(progress, chunks.Count);
            foreach (var chunk in chunks)
            {
                // Cancellation is checked only between chunks, so a cancelled burn leaves the
                // earlier chunks already written.
                cancel.ThrowIfCancellationRequested();
                AcmpApi.WriteVa7031Eeprom(addr.LogicalAddress, addr.PhysicalAddress, EepromAddress, chunk.Address, chunk.Data);
                progressCounter.Increment();
            }

            progress.Report(100);
        }

        public void Verify(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var addr = (AcmpNetworkAddress)target.Address;
            int chunkSize = GetBlockSize(FlashOperation.VERIFY);
            var chunks = image.GetBlocksRelative(chunkSize);

            progress.Report(0);
            var progressCounter = new ProgressCounter(progress, chunks.Count());
            foreach (var chunk in chunks)
            {
                cancel.ThrowIfCancellationRequested();
                // A mismatch throws, stopping verification at the first bad chunk.
                VerifyBlock(addr, chunk.Address, chunk.Data);
                progressCounter.Increment();
            }

            progress.Report(100);
        }

        private void VerifyBlock(AcmpNetworkAddress target, uint address, byte[] expected)
        {
            // Reads exactly as many bytes as the expected chunk, so both sides of the comparison
            // cover the same address range.
            var actual = AcmpApi.ReadVa7031Eeprom(target.LogicalAddress, target.PhysicalAddress, EepromAddress, address, (uint)expected.Length);
            if (!expected.SequenceEqual(actual))
            {
                // The message carries the chunk address and both byte sequences in hex for
                // diagnosis.
                throw new Exception($"Verify failed at addr 0x{address:X8}. Expected: {HexString.ToHex(expected)}\n Actual: {HexString.ToHex(actual)}");
            }
        }

        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public Privito.Common.Ihex.ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancel)
        {
            var addr = (AcmpNetworkAddress)target.Address;
            var image = new Privito.Common.Ihex.ImageIhexStorage();

            // The dump range is fixed at 0x20000 bytes and does not depend on the chip or on any
            // image.
            const int size = 0x20000;

            // For example, the default 256 would split 0x20000 bytes into 512 reads of 256 bytes
            // each.
            var blockSize = (ushort)GetBlockSize(FlashOperation.DUMP);

            var addrBlocks = DumpBlock.SplitRangeByBlocks(size, blockSize).ToArray();

            progress.Report(0);
            var progressCounter = new ProgressCounter(progress, addrBlocks.Length);
            foreach (var addrRange in addrBlocks)
            {
                cancel.ThrowIfCancellationRequested();
                var bytes = AcmpApi.ReadVa7031Eeprom(addr.LogicalAddress, addr.PhysicalAddress, EepromAddress, addrRange.Address, (uint)addrRange.Size);
                // Each block is stored at its own EEPROM address, so the resulting image mirrors
                // the device layout.
                image.SetData(addrRange.Address, bytes);
                progressCounter.Increment();
            }

            return image;
        }

        public Privito.Common.Ihex.ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode mode, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public void Reset(IChip target)
        {
            try
            {
                // The chip restarts during this call, so errors that ContainsAcmpResetIgnoredError
                // recognises are logged and swallowed; any other exception propagates.
                AcmpApi.SoftwareWarmReset(target);
            }
            catch (Exception ex) when (ex.ContainsAcmpResetIgnoredError())
            {
                Logs.Get(PortName).Debug("Exception after reset is expected and ignored.", ex);
            }
        }

        /// <summary>
        /// As AcmpProgrammingApi.Revert: the IRAM revert goes through the FIFO, then the warm reset
        /// restarts the chip.
        /// </summary>
        public void Revert(IChip target)
        {
            var addr = (AcmpNetworkAddress)target.Address;
            // The FIFO is initialised first so the IRAM revert command that follows can be queued
            // through it.
            AcmpApi.FifoInit(addr.LogicalAddress, addr.PhysicalAddress);
            AcmpApi.FifoVcpSet<IramAPhyLeaf>(x => x.InitIramRevert()).On(target).Execute();
            // The warm reset comes last, after the revert has been sent.
            Reset(target);
        }

        public bool IsInternalMode(IChip target)
        {
            // Always false for this chip.
            return false;
        }

        public void Confirm(IChip target)
        {
        }

        public int GetBlockSize(FlashOperation operation)
        {
            switch (operation)
            {
                case FlashOperation.ERASE:
                case FlashOperation.BURN:
                case FlashOperation.VERIFY:
                case FlashOperation.DUMP:
                    // ERASE, BURN, VERIFY and DUMP share one size; any other operation throws.
                    return BlockSize ?? BLOCK_SIZE_DEFAULT;
                default:
                    throw new Exception($"Unexpected operation: {operation}.");
            }
        }
    }
}
