using System;
using System.Threading;
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Images;
using Privito.Leaves;
using Privito.Programming;

namespace ValUE.Business.Programming
{
    /// <summary>
    /// One step the Programmer runs on a chip (burn, erase, dump, reset...). Execute creates the
    /// programming API for the chip's protocol, runs InitInternal and then ExecuteInternal.
    /// </summary>
    public abstract class ProgrammingOperation
    {
        protected ProgrammingOperation(Chip chip, ProgrammingConfig config)
        {
            Chip = chip ?? throw new ArgumentNullException(nameof(chip));
            Config = config ?? ProgrammingConfig.Default;
        }

        public Chip Chip { get; }

        public ProgrammingConfig Config { get; }

        public IProgrammingApi Api { get; private set; }

        public Progress Progress { get; private set; }

        public CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// The operation run before this one in the same programmer run; null for the first.
        /// </summary>
        public ProgrammingOperation PreviousOperation { get; set; }

        /// <summary>
        /// Play a sound when the run ends with this operation.
        /// </summary>
        public bool PlaySoundWhenEnds { get; set; } = true;

        public abstract string Name { get; }

        /// <summary>
        /// e.g. "Burning" for "Burn".
        /// </summary>
        public virtual string NameGerund => Name.EndsWith("e") ? Name.Substring(0, Name.Length - 1) + "ing" : Name + "ing";

        public virtual string Description => Name;

        public string StartedMessage => TaskFormatter.FormatMessage(Chip, Description, "started");

        public string CompletedMessage => TaskFormatter.FormatMessage(Chip, Description, "completed");

        public string FailedMessage => TaskFormatter.FormatMessage(Chip, Description, "failed");

        public void Execute(Progress progress, CancellationToken cancellationToken)
        {
            Progress = progress ?? new Progress();
            CancellationToken = cancellationToken;
            Api = CreateApi(Chip, Config);
            cancellationToken.ThrowIfCancellationRequested();
            InitInternal();
            ExecuteInternal();
        }

        protected virtual void InitInternal()
        {
        }

        protected abstract void ExecuteInternal();

        /// <summary>
        /// The programming API for what the operation of type T does on the chip's protocol.
        /// </summary>
        public static IProgrammingApi CreateApi<T>(Chip chip, ProgrammingConfig config) where T : ProgrammingOperation
        {
            return CreateApi(chip, config);
        }

        /// <summary>
        /// Picks the API by the chip's protocol: DBG on the local chip or VCP, then HIF1, then
        /// ACMP; any other protocol throws.
        /// </summary>
        public static IProgrammingApi CreateApi(Chip chip, ProgrammingConfig config)
        {
            var port = (IPortConnection)chip.Port;
            var protocol = chip.Protocol;
            if ((protocol.SupportsDbg() && chip.IsLocal) || protocol.SupportsVcp())
            {
                var api = new VcpProgrammingApi(port.GetVcpTransport());
                if (chip.Family == ChipFamily.Iteiot)
                    api.EpromLeafAddress = (LeafAddress)LeafAddresses.IteEprom;
                return api;
            }
            if (protocol.SupportsHif1())
                return new Hif1ProgrammingApi(port.GetHif1Transport());
            if (protocol.IsAcmp())
                return new AcmpProgrammingApi(port.GetTransport(ProtocolType.AcmpTcp));

            throw new NotSupportedException($"Programming over protocol {protocol} is not supported.");
        }

        public override string ToString() => Description;
    }

    /// <summary>
    /// An operation that writes an image.
    /// </summary>
    public abstract class ImageOperation : ProgrammingOperation
    {
        protected ImageOperation(Chip chip, Image image, ProgrammingConfig config) : base(chip, config)
        {
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }

        public Image Image { get; }
    }

    public class EraseBankOperation : EraseOperation
    {
        public EraseBankOperation(Chip chip, uint bank, ProgrammingConfig config) : base(chip, config)
        {
            Bank = bank;
        }

        public uint Bank { get; }

        public override string BankName => Bank.ToString();

        protected override void ExecuteInternal()
        {
            Api.EraseBank(Chip, Bank, Progress, CancellationToken);
        }
    }

    /// <summary>
    /// Resets the chip. A delayed reset waits until every chip of the network being programmed
    /// has reached its reset (ResetManager), so remote chips are reset before the local one.
    /// With waitForHost the chip is told to stop in wait-for-host after the reset.
    /// </summary>
    public class ResetOperation : ProgrammingOperation
    {
        public ResetOperation(Chip chip, bool delayed, bool waitForHost) : base(chip, ProgrammingConfig.Default)
        {
            Delayed = delayed;
            WaitForHost = waitForHost;
        }

        public bool Delayed { get; }

        public bool WaitForHost { get; }

        public ManualResetEvent DelayCompletedEvent { get; } = new ManualResetEvent(false);

        public bool SkipAfterDelay { get; set; }

        public int SleepAfterDelayMilliseconds { get; set; }

        public override string Name => "Reset";

        public override string NameGerund => "Resetting";

        protected override void ExecuteInternal()
        {
            Progress.Report(0);
            if (Delayed)
            {
                Chip.Unit.Network.ResetManager.CheckForDelay(this);
                WaitHandle.WaitAny(new[] { DelayCompletedEvent, CancellationToken.WaitHandle });
                CancellationToken.ThrowIfCancellationRequested();
                if (SkipAfterDelay)
                {
                    Progress.Report(100);
                    return;
                }
                Thread.Sleep(SleepAfterDelayMilliseconds);
            }

            if (WaitForHost)
            {
                var leaf = new Leaf(LeafAddresses.WaitForHost) { Data = new byte[] { 1 } };
                new HifApi(Chip.ActiveTransport).Set(Chip, leaf, false);
            }

            Api.Reset(Chip);
            Progress.Report(100);
        }
    }

    public class ResetWaitForHostOperation : ResetOperation
    {
        public ResetWaitForHostOperation(Chip chip) : base(chip, false, true)
        {
        }

        public override string Name => "Reset to Wait For Host";

        public override string NameGerund => "Resetting to Wait For Host";
    }

    /// <summary>
    /// Returns the chip to its previous image.
    /// </summary>
    public class RevertOperation : ProgrammingOperation
    {
        public RevertOperation(Chip chip) : base(chip, ProgrammingConfig.Default)
        {
        }

        public override string Name => "Revert";

        protected override void ExecuteInternal()
        {
            Progress.Report(0);
            Api.Revert(Chip);
            Progress.Report(100);
        }
    }
}
