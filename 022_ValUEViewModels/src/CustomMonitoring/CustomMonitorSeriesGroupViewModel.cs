/*
 * Groups series view models under one tree node and keeps a three-state check box in step with
 * them. Setting IsActive pushes the value down to every series in the group. Each series whose
 * state changes publishes a MonitoringItemPropertyChangedEvent. The constructor's subscription,
 * filtered to this group's series, then recomputes the three-state value from all members.
 * Selection is forwarded to the owning chart, and groups sort by GroupFullName.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using PubSubEvents = Privito.Common.PubSubEvents;
using ValUE.Business;

namespace ValUE.ViewModels.CustomMonitoring {
    public class CustomMonitorSeriesGroupViewModel : ViewModelBaseExtended, IComparable<CustomMonitorSeriesGroupViewModel> {

        #region Constructors

        /// <summary>
        /// The filter accepts only events whose entity is the model of one of this group's series.
        /// All active gives true, none active gives false, and a mix gives null. With no series the
        /// stored state is left as it is, but the change is still raised.
        /// </summary>
        public CustomMonitorSeriesGroupViewModel(CustomMonitorChartViewModelBase owner) {
            PubSubEvents.EventAggregator.Subscribe<MonitoringItemPropertyChangedEvent>(x => Series.Any(item => item.Series == x.Entity), m => {
                if (Series.Any()) {
                    if (Series.All(x => x.IsActive)) { 
                        _isActive = true; 
                    } else if (Series.All(x => !x.IsActive)) {
                        _isActive = false; 
                    } else {
                        _isActive = null;
                    } 
                }
                RaisePropertyChanged(nameof(IsActive));
            });
            _owner = owner;
        }

        #endregion

        #region Properties

        public string Name { 
            get { return _name; } 
            set { 
                SetProperty(ref _name, value); 
                RaisePropertyChanged(nameof(DisplayName)); 
            } 
        }

        public string GroupFullName { get; set; }

        /// <summary>
        /// Example: 'Port_A: Other' becomes 'Port__A', because every underscore is doubled and the
        /// ': Other' suffix is removed.
        /// </summary>
        public string DisplayName => Name.Replace("_", "__").Replace(": Other", string.Empty);

        /// <summary>
        /// A null assignment is stored as null but reaches each series as false through
        /// GetValueOrDefault.
        /// </summary>
        public bool? IsActive { 
            get { return _isActive; } 
            set { 
                _isActive = value;
                foreach(var item in Series) {
                    item.IsActive = value.GetValueOrDefault(); 
                }
                RaisePropertyChanged(nameof(IsActive));
            } 
        }

        public bool CanUseScale { get => _owner.CanUseScale; }

        public bool IsExpanded { 
            get { return _isExpanded; } 
            set { SetProperty(ref _isExpanded, value); } 
        }

        public ObservableCollection<CustomMonitorSeriesViewModel> Series { 
            get { return _series; } 
            set { SetProperty(ref _series , value); } 
        }

        #endregion

        #region Methods

        public void Refresh() {
            RaisePropertyChanged(nameof(IsActive));
            RaisePropertyChanged(nameof(CanUseScale));
            foreach(var item in Series) {
                item.Update();
            }
        }

        /// <summary>
        /// Only one series in the group is marked selected at a time: the previous one is cleared
        /// before the new one is set. The result, null included, is passed on to the owner chart.
        /// </summary>
        public CustomMonitorSeriesViewModel SelectedSeries { 
            get { return _selectedSeries; } 
            set { 
                if(_selectedSeries != null) {
                    _selectedSeries.IsSelected = false; 
                }
                _selectedSeries = value;
                if(_selectedSeries != null) {
                    _selectedSeries.IsSelected = true; 
                }
                RaisePropertyChanged("SelectedSeries");
                _owner.SelectedSeries = _selectedSeries;
            } 
        }

        public void UpdateSeries(IEnumerable<CustomMonitorSeriesViewModel> series) {
            Sync(series, Series, (vm1, vm2) => vm1 == vm2, vm => vm);
        }

        /// <summary>
        /// Culture-sensitive string comparison, so this group's GroupFullName must be set before
        /// sorting.
        /// </summary>
        public int CompareTo(CustomMonitorSeriesGroupViewModel other) {
            return GroupFullName.CompareTo(other.GroupFullName);
        }
        #endregion

        #region Fields

        private CustomMonitorChartViewModelBase _owner;

        private string _name;

        private bool? _isActive;

        /// <summary>
        /// Groups start expanded.
        /// </summary>
        private bool _isExpanded = true;

        private ObservableCollection<CustomMonitorSeriesViewModel> _series = new();

        private CustomMonitorSeriesViewModel _selectedSeries;

        #endregion

    }
}
