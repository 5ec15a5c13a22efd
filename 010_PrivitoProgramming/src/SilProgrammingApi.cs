/*
 * Programs and reads a flash at the target's spider address through DscControlLeaf commands. All
 * commands go through one HifApi created in the constructor. Every flash operation starts with
 * FlashInit. Erase is followed by a fixed wait of ProgrammingOptions.SilEraseTimout milliseconds.
 * Burn and Verify walk the image in 128-byte relative blocks, and DumpFullToBinary reads the whole
 * flash into one byte array. Transport failures are rethrown wrapped in an exception that carries
 * the operation name and, for Burn and Verify, the block address and size. Bank erase and the hex
 * dumps throw NotImplementedException.
 */
namespace Privito.Programming
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using global::Privito.Common;
    using global::Privito.Common.Converters;
    using global::Privito.Common.Ihex;
    using global::Privito.Communication;
    using global::Privito.Communication.Hif;
    using global::Privito.Discovering;
    using global::Privito.Discovering.Hif;
    using global::Privito.Images;

    public class SilProgrammingApi : IProgrammingApi
    {
        private ITransport Transport { get; }

        private HifApi Api { get; }

        public string PortName => Transport.PortName;

        /// <summary>
        /// A byte so it can be passed straight to Read as the length.
        /// </summary>
        private readonly byte SpiderBlockSize = 128;

        public SilProgrammingApi(ITransport transport)
        {
            Transport = transport;
            Api = new HifApi(transport);
        }

        public void EraseFull(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            var spiderAddress = target.GetSpiderAddress();
            progress.Report(0);

            try
            {
                // Init, write-enable and erase run in this order. A failure in any of them is
                // rewrapped as an erase failure.
                Api.Set<DscControlLeaf>(l => l.FlashInit(spiderAddress)).On(target).Execute();
                Api.Set<DscControlLeaf>(l => l.EnableWrite(spiderAddress)).On(target).Execute();
                Api.Set<DscControlLeaf>(l => l.Erase(spiderAddress)).On(target).Execute();
            }
            catch (Exception innerException)
            {
                throw new Exception($"Spider Flash erase failed.", innerException);
            }

            var sw = new Stopwatch();
            sw.Start();
            long startTime = sw.ElapsedMilliseconds;
            var timeoutMs = ProgrammingOptions.SilEraseTimout;
            // With the default 3000 ms, step = 3000 / 100 + 1 = 31. The reported value peaks near
            // 96 before the final Report(100).
            int step = timeoutMs / 100 + 1;

            while (sw.ElapsedMilliseconds - startTime < timeoutMs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress.Report((int)(sw.ElapsedMilliseconds - startTime) / step);
                System.Threading.Thread.Sleep(step);
            }

            sw.Stop();
            progress.Report(100);
        }

        public void EraseBank(IChip target, uint bank, Progress progress, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            // Block addresses are passed to StartWrite unchanged.
            var blocks = image.GetBlocksRelative(SpiderBlockSize);
            var blocksCount = blocks.Count();
            var spiderAddress = target.GetSpiderAddress();

            Api.Set<DscControlLeaf>(l => l.FlashInit(spiderAddress)).On(target).Execute();
            progress.Report(0);
            var blocksCounter = 0u;
            foreach (var block in blocks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                blocksCounter++;
                try
                {
                    // Write-enable is sent again before every block, followed by start-write at
                    // the block address and then the data.
                    Api.Set<DscControlLeaf>(l => l.EnableWrite(spiderAddress)).On(target).Execute();
                    Api.Set<DscControlLeaf>(l => l.StartWrite(spiderAddress, block.Address)).On(target).Execute();
                    Api.Set<DscControlLeaf>(l => l.Write(spiderAddress, block.Data)).On(target).Execute();
                }
                catch (Exception innerException)
                {
                    throw new Exception($"Spider Flash burn failed. Address: 0x{block.Address:X}. BlockSize: {block.Length}.", innerException);
                }

                // For example, block 3 of 4 reports 75.
                progress.Report((int)((double)blocksCounter / blocksCount * 100));
            }

            progress.Report(100);
        }

        public void Verify(IChip target, Image image, Progress progress, CancellationToken cancellationToken)
        {
            var blocks = image.GetBlocksRelative(SpiderBlockSize);
            var blocksCount = blocks.Count();
            var spiderAddress = target.GetSpiderAddress();

            Api.Set<DscControlLeaf>(l => l.FlashInit(spiderAddress)).On(target).Execute();
            progress.Report(0);
            uint blocksCounter = 0;
            foreach (var expected in blocks)
            {
                cancellationToken.ThrowIfCancellationRequested();
                blocksCounter++;
                try
                {
                    Api.Set<DscControlLeaf>(l => l.StartRead(spiderAddress, expected.Address)).On(target).Execute();
                    // The length is cast to byte, which holds block sizes up to 255; blocks are
                    // requested at 128.
                    var actaul = Api.GetP<DscControlLeaf>(l => l.Read(spiderAddress, (byte)expected.Length)).On(target).Execute();

                    if (!expected.Data.SequenceEqual(actaul.Data))
                    {
                        Logs.Get(PortName).Debug("Expected:" + expected.Data.ToHexString() + " Got:" + actaul.Data.ToHexString());
                        // This throw is caught by the catch below and rewrapped, so callers see
                        // the outer message with this mismatch as the inner exception.
                        throw new Exception($"Spider Flash verify failed. Invalid block detected. Address: {expected.Address:X}");
                    }
                }
                catch (Exception innerException)
                {
                    throw new Exception($"Spider Flash verify failed. Address: 0x{expected.Address:X}. BlockSize: {expected.Length}.", innerException);
                }

                progress.Report((int)((double)blocksCounter / blocksCount * 100));
            }

            progress.Report(100);
        }

        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            throw new NotSupportedException();
        }

        public ImageIhexStorage DumpBank(IChip target, uint bank, DumpMode options, Progress progress, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public ImageIhexStorage DumpFull(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public ImageBinaryStorage DumpFullToBinary(IChip target, Progress progress, CancellationToken cancellationToken)
        {
            var flashSize = target.Flash.FullSize;
            // Builds FullSize / 128 start addresses, rounded up, so when the size is not an exact
            // multiple the last block reaches past the flash end.
            var addressRanges = Enumerable.Range(0, ((int)flashSize + SpiderBlockSize - 1) / SpiderBlockSize).Select(x => (uint)(x * SpiderBlockSize)).ToArray();
            var spiderAddress = target.GetSpiderAddress();

            Api.Set<DscControlLeaf>(l => l.FlashInit(spiderAddress)).On(target).Execute();
            progress.Report(0);
            var blocksCounter = 0u;
            var collectedData = new List<byte>();

            foreach (var address in addressRanges)
            {
                cancellationToken.ThrowIfCancellationRequested();
                blocksCounter++;
                try
                {
                    Api.Set<DscControlLeaf>(l => l.StartRead(spiderAddress, address)).On(target).Execute();
                    var response = Api.GetP<DscControlLeaf>(l => l.Read(spiderAddress, SpiderBlockSize)).On(target).Execute();
                    // Responses are appended in address order, so an offset in the result matches
                    // a flash offset as long as each read returns 128 bytes.
                    collectedData.AddRange(response.Data);
                }
                catch (Exception inner)
                {
                    throw new Exception($"Spider Flash dump failed", inner);
                }

                progress.Report((int)((double)blocksCounter / addressRanges.Count() * 100));
            }

            progress.Report(100);
            return new ImageBinaryStorage(collectedData.ToArray());
        }

        public void Reset(IChip target)
        {
            // No wait follows the reset here.
            Api.StartReset(target);
        }

        public void Revert(IChip target)
        {
            throw new NotSupportedException();
        }

        public bool IsInternalMode(IChip target)
        {
            // Always reports that internal mode is off.
            return false;
        }

        public void Confirm(IChip target)
        {
            // Not relevant for ECO-4
        }
    }
}
