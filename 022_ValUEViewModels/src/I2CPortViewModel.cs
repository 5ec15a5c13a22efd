/*
 * Wraps one CSI port for display. The constructor builds a settings view model and a virtual
 * channel mapping view model for the port. The visibility flags derive from the port's side and
 * its chip's family. Refreshing runs on a worker: it refreshes the settings and, for southbound
 * ports only, the mappings, and it drops calls made while a refresh is still running.
 */
using System.Threading.Tasks;
using ValUE.Business;
using Privito.Abstractions;
using System.Windows.Input;
using Privito.Common;
using Tools.Mvvm;
using Privito.Common.Threading;
using Tools.Common;

namespace ValUE.ViewModels
{
    public class CSIPortViewModel : ViewModelBaseExtended
    {
        readonly CsiPort _csiPort;

        ThreadSafeGuard _refreshingGuard;

        public CSIPortViewModel(CsiPort csiPort)
        {
            this._csiPort = csiPort;
            _refreshingGuard = new ThreadSafeGuard();
            // Ports start expanded; the parent's expand and collapse commands change this later.
            IsExpanded = true;
            // Constructing the mappings view model already starts its first refresh.
            Mappings = new VirtualChannelsViewModel(_csiPort);
            Settings = new CsiPortPropertiesViewModel(_csiPort);
        }

        public bool IsVisible
        {
            get
            {
                // Northbound ports report false here and in the counter and VC mapping flags
                // below, which use the same test.
                return _csiPort.Side == PortSide.Southbound;
            }
        }

        public CsiPortPropertiesViewModel Settings { get; set; }

        public VPGViewModel VPG { get; set; }

        #region IsExpanded Property

        bool _isExpanded;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        #endregion

        #region Mappings Property

        VirtualChannelsViewModel mappings;

        public VirtualChannelsViewModel Mappings
        {
            get { return mappings; }
            set { SetProperty(ref mappings, value); }
        }

        #endregion

        public string Name
        {
            get
            {
                return _csiPort.ToString();
            }
        }

        #region IsChanelMappingVisible Property

        public bool IsChanelMappingVisible
        {
            get
            {
                // True only when the port's chip belongs to the VA40xx family, whatever side the
                // port is on.
                return _csiPort.Chip.Family.In(ChipFamily.VA40xx);
            }
        }

        #endregion

        #region IsCountersVisible Property
        public bool IsCountersVisible
        {
            get
            {
                return _csiPort.Side == PortSide.Southbound;
            }
        }
        #endregion
        #region IsVCMappingVisible Property
        public bool IsVCMappingVisible
        {
            get
            {
                return _csiPort.Side == PortSide.Southbound;
            }
        }
        #endregion

        #region Commands

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(() => RefreshAsync());
            }
        }

        #endregion
        
        /// <summary>
        /// Runs on a worker thread and returns at once. If a refresh is already running, TryLock
        /// fails and this call does nothing. Unlock runs in the continuation of the call that took
        /// the guard, so it still runs if the body throws.
        /// </summary>
        public void RefreshAsync()
        {
            bool locked = false;
            Task.Run(() =>
            {
                locked = _refreshingGuard.TryLock();
                if (locked)
                {
                    Settings.RefreshAsync();
                    // The mappings view model also skips its refresh for ports that are not
                    // southbound, so this test only saves starting an empty worker task.
                    if (_csiPort.Side == PortSide.Southbound)
                    {
                        Mappings.RefreshAsync();
                    }
                }
            })
            .ContinueWith(x =>
            {
                if (locked)
                    _refreshingGuard.Unlock();
            });
        }
    }
}
