using System;
using System.Linq;
using System.Threading;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using Privito.Discovering.APhyApp;
using Privito.Discovering.Hif;
using Privito.Images;

namespace Privito.Programming
{
    /// <summary>
    /// Programs an aPhy chip through its host application: FW_PROG_INIT opens the FIFO to the chip,
    /// the EPROM and IRAM leaves travel through it as VCP frames (FW_PROG_NEXT), and FW_PROG_END
    /// closes it. The sequences are those of AcmpProgrammingApi over the ACMP FIFO.
    /// </summary>
    public class APhyAppProgrammingApi
    {
        /// <summary>
        /// Used for every operation when BlockSize is left null.
        /// </summary>
        public const int BLOCK_SIZE_DEFAULT = 3496;

        public APhyAppApi Api { get; }

        public int? BlockSize { get; set; }

        public APhyAppProgrammingApi(APhyAppApi api)
        {
            Api = api;
        }

        /// <summary>
        /// Starts a full erase, then polls the status word until WIP clears or 240 s pass.
        /// </summary>
        public void EraseFull(IChip target, Progress progress, CancellationToken cancel)
        {
            progress.Report(0);
            var eraseTimeoutMs = 1000 * 240;
            var success = false;
            Api.FifoInitI2c(target);
            try
            {
                Api.FifoVcpSet<EpromLeaf>(x => x.InitEraseFullGen3()).On(target).Execute();

                var stopwatch = Api.Stopwatch.StartNew();
                while (stopwatch.ElapsedMilliseconds < eraseTimeoutMs)
                {
                    success = !ReadStatus(target).HasFlag(EpromStatus.WIP);
                    if (success)
                    {
                        break;
                    }

                    progress.Report((int)(stopwatch.ElapsedMilliseconds * 100 / eraseTimeoutMs));
                    cancel.ThrowIfCancellationRequested();
                    Api.Thread.Sleep(333);
                }
            }
            finally
            {
                // The FIFO is closed before a timeout is reported or a failure is thrown.
                Destroy(target);
            }
            progress.Report(100);

            if (!success)
            {
                throw new Exception(string.Format("Failed to Full Erase. Timeout {0} ms elapsed.", eraseTimeoutMs));
            }
        }

        private EpromStatus ReadStatus(IChip target)
        {
            return Api.FifoVcpSet<EpromLeaf>(x => x.InitReadStatus()).On(target).Execute(x => (EpromStatus)ByteConverter.ToUInt32(x.Data));
        }

        public void Burn(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var bank = image.BankNumberFromImage(target.Family);
            Api.FifoInitI2c(target);
            try
            {
                ForEachBlock(image, progress, cancel, block =>
                    Api.FifoVcpSet<EpromLeaf>(x => x.InitWrite(bank, block.Address, block.Data)).On(target).Execute());
            }
            finally
            {
                Destroy(target);
            }
        }

        /// <summary>
        /// Reads each block back; the first mismatch throws.
        /// </summary>
        public void Verify(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var bank = image.BankNumberFromImage(target.Family);
            Api.FifoInitI2c(target);
            try
            {
                ForEachBlock(image, progress, cancel, block =>
                {
                    var actual = Api.FifoVcpSet<EpromLeaf>(x => x.InitRead(bank, block.Address, (ushort)block.Data.Length)).On(target).Execute(x => x.Data);
                    if (!block.Data.SequenceEqual(actual))
                    {
                        throw new Exception(string.Format(ProgrammingMessages.VerifyFailedAt, block.Address, HexString.ToHex(block.Data, ""), HexString.ToHex(actual, "")));
                    }
                });
            }
            finally
            {
                Destroy(target);
            }
        }

        /// <summary>
        /// Loads the image into IRAM and runs it: init, the blocks, then activate, as
        /// VcpProgrammingApi.Load does. Bank stays 0 unless the image is a SingleImage.
        /// </summary>
        public void Load(IChip target, Image image, Progress progress, CancellationToken cancel)
        {
            var bank = (byte)((image as SingleImage)?.BankNumber ?? 0);
            progress.Report(0, "IRAM initialized");
            Api.FifoInitI2c(target);
            try
            {
                Api.FifoVcpSet<IramLeaf>(x => x.InitIramInit()).On(target).Execute();
                progress.Report(100, "IRAM initialized");

                ForEachBlock(image, progress, cancel, block =>
                    Api.FifoVcpSet<IramLeaf>(x => x.InitIramWrite(bank, block.Address, block.Data)).On(target).Execute());

                progress.Report(0, "IRAM activated");
                Api.FifoVcpSet<IramLeaf>(x => x.InitIramActivate()).On(target).Execute();
            }
            finally
            {
                Destroy(target);
            }
            progress.Report(100, "IRAM activated");
        }

        /// <summary>
        /// Runs the action on each relative block of BlockSize, in image order.
        /// </summary>
        private void ForEachBlock(Image image, Progress progress, CancellationToken cancel, Action<Common.Ihex.DataBlock> action)
        {
            var blocks = image.GetBlocksRelative(BlockSize ?? BLOCK_SIZE_DEFAULT).ToList();
            progress.Report(0);
            var progressTotal = new ProgressCounter(progress, blocks.Count);
            foreach (var block in blocks)
            {
                cancel.ThrowIfCancellationRequested();
                action(block);
                progressTotal.Increment();
            }

            progress.Report(100);
        }

        private void Destroy(IChip target)
        {
            Api.Run<FwProgEndCommand>().On(target).Execute();
        }
    }
}
