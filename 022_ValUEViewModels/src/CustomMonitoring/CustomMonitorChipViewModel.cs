/*
 * Wraps a Chip for the monitor's chip list, exposing display text, an active flag, a reset command
 * and an ordering. The constructor subscribes to ChipChangedEvent for this chip only and raises
 * the derived display properties on the UI thread when the chip changes. Setting IsActive asks the
 * owning CustomMonitorViewModel to rebuild its scopes, which ties chip selection directly to which
 * series the charts show.
 */
using System;
using Privito.Common.PubSubEvents;
using ValUE.Business;
using ValUE.Business.Programming;
using Tools.Mvvm;
using System.Windows.Input;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class CustomMonitorChipViewModel : ViewModelBaseExtended, IComparable<CustomMonitorChipViewModel>
    {
        private bool _isActive;

        public Chip Chip { get; protected set; }

        public CustomMonitorViewModel Context { get; protected set; }

        public CustomMonitorChipViewModel(Chip chip, CustomMonitorViewModel context)
        {
            Chip = chip;
            Context = context;

            EventAggregator.Subscribe<ChipChangedEvent>(e => e.Chip == Chip, e =>
            {
                InvokeUI(() =>
                {
                    RaisePropertyChanged(nameof(IsLocal));
                    RaisePropertyChanged(nameof(PortName));
                    RaisePropertyChanged(nameof(PortNameShort));
                    RaisePropertyChanged(nameof(FullName));
                    RaisePropertyChanged(nameof(FwInfo));
                });
            });
        }

        public ICommand ResetChipCommand => new RelayCommand(() =>
        {
            try
            {
                // A failed reset is only logged as a warning and does not reach the caller.
                ProgrammingOperation.CreateApi<ResetOperation>(Chip, ProgrammingConfig.Default).Reset(Chip);
            }
            catch (Exception e)
            {
                Logs.Default.Warn("Failed to reset chip.", e);
            }
        });

        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                if (_isActive != value)
                {
                    // The field is updated before BuildScopes_OnChipSelectionChanged runs, so the
                    // rebuild sees the new value. Subscribers are notified only afterwards.
                    _isActive = value;
                    Context.BuildScopes_OnChipSelectionChanged();
                    RaisePropertyChanged(nameof(IsActive));
                }
            }
        }

        public bool IsLocal => Chip.IsLocal;
        public string PortName => Chip.CustomMonitoringPortName();
        public string PortNameShort => Chip.CustomMonitoringPortNameShort();
        /// <summary>
        /// A null Chip gives an empty string here, but the other properties read Chip directly.
        /// </summary>
        public string DeviceName => Chip?.Unit.Name ?? String.Empty;
        public string ChipName => Chip.Name;
        /// <summary>
        /// For example, device "D1" and chip "C2" give "D1.C2".
        /// </summary>
        public string FullName => $"{DeviceName}.{ChipName}";

        public string FwInfo => Chip.Firmware.ToString();

        public int CompareTo(CustomMonitorChipViewModel other)
        {
            // Chips are ordered first by their port interface definition, compared with
            // PortName.Compare. If either definition is missing, or both compare equal, the
            // culture-sensitive order of FullName decides.
            var s1 = this.Chip.Port?.Interface?.Definition;
            var s2 = other.Chip.Port?.Interface?.Definition;

            if (s1 != null && s2 != null)
            {
                int t = Privito.Communication.PortName.Compare(s1, s2);
                if (t != 0)
                {
                    return t;
                }
            }

            return this.FullName.CompareTo(other.FullName);
        }
    }
}
