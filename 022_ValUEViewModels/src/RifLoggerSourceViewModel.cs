/*
 * A view model for remote log output on one chip. It holds the enable flag, output port, target
 * address, severity and buffer count that a view binds to, and moves them to and from the chip
 * through HifApi leaf reads and writes. The constructor lists every chip on the chip's network as
 * a possible target, plus TargetAddress.None, picks a valid destination and subscribes to
 * ChipChangedEvent so the list is rebuilt later. ReadFromChip and WriteToChip each set the RnD
 * permission leaf first, then go through the Try extension, which turns exceptions into a success
 * flag and a default leaf.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PubSubEvents = Privito.Common.PubSubEvents;
using ValUE.Business;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;

namespace ValUE.ViewModels
{
    public class RifLoggerSourceViewModel : ViewModelBaseExtended, IDataErrorInfo
    {

        private byte _maxSgBuffers;
        private string _statistics = "";
        private bool _isEnabled;
        private RifLoggerSeverity _selectedSeverity = RifLoggerSeverity.Debug;
        private int _outPortIndex;
        private TargetAddress _selectedDestination;

        public RifLoggerSourceViewModel(Chip chip, int outPortIndex = 0, bool isEnabled = false, RifLoggerSeverity severity = RifLoggerSeverity.Debug)
        {
            OutPortIndex = outPortIndex;
            Chip = chip;
            IsEnabled = isEnabled;
            SelectedSeverity = severity;
            SeverityValues = Enum.GetValues(typeof(RifLoggerSeverity)).Cast<RifLoggerSeverity>().ToList();
            // Chip must already be set here, because both calls read it, and TargetAddresses must
            // exist before EnsureValidDestination calls Contains on it.
            UpdateTargetAddresses();
            EnsureValidDestination();

            InitEvents();
        }

        private void UpdateTargetAddresses()
        {
            // If the chip has no unit or network, the list is only None. Two units holding three
            // chips in total give four entries, with None always last.
            var map = Chip.Unit?.Network?.Port.Units.Select(x => x.Chips)
                .SelectMany(x => x)
                .Select(x => new TargetAddress(x.Address)) ?? Enumerable.Empty<TargetAddress>();
            TargetAddresses = new ObservableCollection<TargetAddress>(map.Concat(new []{TargetAddress.None}));
        }

        private void InitEvents()
        {
            // The filter compares the event's chip with this chip, so only changes to this chip
            // rebuild the target list and the source display.
            PubSubEvents.EventAggregator.Subscribe<ChipChangedEvent>(e => e.Chip == Chip, e => HandleChipChanged());
        }

        #region public properties

        /// <summary>
        /// A chip without a unit shows "Unknown unit" followed by its full name.
        /// </summary>
        public string SourceChip => (Chip.Unit?.Name ?? "Unknown unit") + " " + Chip.FullName;
        public string SourceAddress => Chip.Address.ToString();

        public string Statistics
        {
            get { return _statistics; }
            private set { SetProperty(ref _statistics, value); }
        }

        public Chip Chip { get; private set; }

        public byte MaxSgBuffers
        {
            get { return _maxSgBuffers; }
            set { SetProperty(ref _maxSgBuffers, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public RifLoggerSeverity SelectedSeverity
        {
            get { return _selectedSeverity; }
            set { SetProperty(ref _selectedSeverity, value); }
        }

        public int OutPortIndex
        {
            get { return _outPortIndex; }
            set { SetProperty(ref _outPortIndex, value); }
        }
        
        public ObservableCollection<TargetAddress> TargetAddresses { get; private set; }

        public TargetAddress SelectedTargetAddr
        {
            get { return _selectedDestination; }
            set { SetProperty(ref _selectedDestination, value); }
        }

        public List<RifLoggerSeverity> SeverityValues { get; private set; }
        #endregion public properties

        #region read/write HIF

        /// <summary>
        /// Reads information from selected chip
        /// </summary>
        /// <param name="api">Hif instance which is used to read information</param>
        /// <param name="adminMode">Indicates whether user has admin rights (additional information can be read)</param>
        public void ReadFromChip(HifApi api, bool adminMode)
        {
            // make sure we can access the RifLogger which might be empty by default
            SetRndPermission(api);

            bool success;
            var remoteLogOutputEnableLeaf = api.Try(out success, a => a.Get<RemoteLogOutputEnableLeaf>(Chip));
            // A failed read sets IsEnabled to false rather than keeping the previous value.
            IsEnabled = success ? remoteLogOutputEnableLeaf.IsEnabled : false;

            var remoteLogConfLeaf = api.Try(out success, a => a.Get<RemoteLogConfLeaf>(Chip));
            if (success)
            {
                var confAddress = new VcpNetworkAddress(remoteLogConfLeaf.Mac, remoteLogConfLeaf.AbNetOrSubsystemId);
                // A configured destination that matches no chip currently on the network falls
                // back to None.
                SelectedTargetAddr = TargetAddresses.FirstOrDefault(x => x.Address == confAddress) ?? TargetAddress.None;
                OutPortIndex = remoteLogConfLeaf.OutputPortIndex;
            }
            // Buffer count, severity and statistics are read only in admin mode. Otherwise those
            // properties keep their previous values.
            if (adminMode)
            {
                var nPendingLeaf = api.Try(out success, a => a.Get<RemoteLogNPendingLeaf>(Chip));
                if (success)
                {
                    MaxSgBuffers = nPendingLeaf.SgBuffers;
                }
                var severityLeaf = api.Try(out success, a => a.Get<UartLogSeverityLeaf>(Chip));
                if (success)
                {
                    SelectedSeverity = severityLeaf.Severity;
                }
                // Statistics are read with GetP into a leaf that is initialised first, rather than
                // with Get. If GetP throws, Try returns a new leaf instead and Statistics becomes
                // "N/A".
                var statLeaf = new RemoteLogStatisticsLeaf();
                statLeaf.Init(0);
                var remoteLogStatisticsLeaf = api.Try(out success, a =>
                {
                    a.GetP(Chip, statLeaf);
                    return statLeaf;
                });
                if (success)
                {
                    Statistics = $"RX buffers: {remoteLogStatisticsLeaf.RxBuffers}\tRX buffer ring overrun: {remoteLogStatisticsLeaf.RxBufferRingOverrun}\n" +
                                 $"RX packets: {remoteLogStatisticsLeaf.RxPackets}\n" +
                                 $"TX buffers: {remoteLogStatisticsLeaf.TxBuffers}\tTX ring full: {remoteLogStatisticsLeaf.TxRingFull}\n" +
                                 $"TX packets: {remoteLogStatisticsLeaf.TxPackets}\tTX all errors received: {remoteLogStatisticsLeaf.TxAllErrorsReceived}";
                }
                else
                {
                    Statistics = "N/A";
                }
            }
        }

        /// <summary>
        /// Writes information to selected chip
        /// </summary>        
        /// <param name="api">Hif instance which is used to configure chip</param>
        /// <param name="adminMode">Indicates whether user has admin rights (remote log severity can be configured)</param>
        public void WriteToChip(HifApi api, bool adminMode)
        {
            // make sure we can access the RifLogger which might be empty by default
            SetRndPermission(api);

            bool success;
            // The success flag of this write is not checked, so the configuration write below runs
            // even if enabling failed.
            api.Try(out success, a => a.Set<RemoteLogOutputEnableLeaf>(l => l.Init(IsEnabled)).On(Chip).Execute());
            var netAddress = SelectedTargetAddr.Address;
            // Only VcpNetworkAddress targets can be written. Any other address, including a null
            // Address, throws. By then the enable leaf has already been written and severity has
            // not.
            if (netAddress is VcpNetworkAddress address)
            {
                // OutPortIndex is cast to byte without a check. Values outside 0 to 255 are the
                // ones the indexer reports as invalid.
                api.Try(out success, a => a.Set<RemoteLogConfLeaf>(l => l.Init((byte) OutPortIndex, address.Mac, address.SubsystemId)).On(Chip).Execute());
            }
            else
            {
                throw new Exception($"Unsupported address type {SelectedTargetAddr.Address?.Type}");
            }
            if (adminMode)
            {
                api.Try(out success, a => a.Set<UartLogSeverityLeaf>(l => l.Init(SelectedSeverity)).On(Chip).Execute());
            }
        }

        private void SetRndPermission(HifApi api)
        {
            bool success;
            // The leaf is sent with an empty initialiser and its result is ignored. If it fails,
            // each later leaf access fails or succeeds on its own through Try.
            api.Try(out success, a => a.Set<RnDPermissionLeaf>(l => { }).On(Chip).Execute());
        }
        #endregion

        #region private methods

        private void HandleChipChanged()
        {
            // The list is rebuilt before EnsureValidDestination so that the check runs against the
            // chips now on the network.
            UpdateTargetAddresses();
            RaisePropertyChanged(nameof(SourceChip));
            RaisePropertyChanged(nameof(SourceAddress));
            EnsureValidDestination();
        }

        /// <summary>
        /// If current destination is not valid, set local chip
        /// </summary>
        private void EnsureValidDestination()
        {
            // At construction _selectedDestination is still null, so this branch always runs once.
            // Later it runs when the selection is no longer in the rebuilt list.
            if (SelectedTargetAddr == null || !TargetAddresses.Contains(SelectedTargetAddr))
            {
                // First() throws if the network has no local unit or the local unit has no local
                // chip; if the chip has no unit or network, localChip is null and None is
                // selected.
                var localChip = Chip.Unit?.Network?.Port.Units.First(u => u.IsLocal).Chips.First(c => c.IsLocal);
                // If the local chip's address is not in the list, FirstOrDefault leaves the
                // selection null.
                SelectedTargetAddr = localChip == null
                    ? TargetAddress.None
                    : TargetAddresses.FirstOrDefault(x => x.Address == localChip.Address);
            }
        }

        #endregion private methods

        #region IDataErrorInfo implementation

        /// <summary>
        /// Null means the object as a whole has no error. Checks are made per property through the
        /// indexer.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // An empty string means valid. Every property name other than OutPortIndex returns
                // it, so only the port index is ever checked.
                var error = string.Empty;
                if (columnName == "OutPortIndex")
                {
                    // Example: 300 or -1 gives the range message, while 0 and 255 pass.
                    if (OutPortIndex < 0 || OutPortIndex > 255)
                    {
                        error = "Value must be in range from 0 to 255";
                    }
                }
                return error;
            }
        }
        #endregion
    }


    internal static class HifApiTryExtension
    {
        /// <summary>
        /// Runs func and logs a debug line before it. On any exception it logs a warning with the
        /// exception, sets bSuccess to false and returns a new TLeaf, so callers never get null.
        /// Callers must check bSuccess, since the returned leaf then holds only defaults.
        /// </summary>
        public static TLeaf Try<TLeaf>(this HifApi api, out bool bSuccess, Func<HifApi, TLeaf> func) where TLeaf : Leaf, new()
        {
            try
            {
                Logs.Get(api.PortName).Debug($"Accessing leaf {typeof(TLeaf).Name}");
                var leaf = func(api);
                bSuccess = true;
                return leaf;
            }
            catch (Exception e)
            {
                Logs.Get(api.PortName).Warn($"Exception while accessing leaf {typeof(TLeaf).Name}", e);
                bSuccess = false;
                return new TLeaf();
            }
        }
    }
}
