/*
 * Exposes a bist's counters as a collection of counter view models, with a command that resets the
 * bist's counters on a background task and then refreshes every counter on the UI thread. A
 * warning text, chosen by whether the bist is a generator or an analyzer, reminds the user to
 * reset the peer side as well.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
    #region #### BistCountersViewModel ################################

    public class BistCountersViewModel : ViewModelBaseExtended
    {
        private ChipPort _aPhyPort;
        private APhyBist _bist;

        /// <summary>
        /// This constructor leaves _bist null: the reset command then only refreshes, and the
        /// warning is empty.
        /// </summary>
        public BistCountersViewModel(ChipPort aPhyPort, IEnumerable<APhyBistCounter> counters)
        {
            _aPhyPort = aPhyPort;
            Counters = new ObservableCollection<APhyCounterViewModel>(counters.Select(x => APhyCounterViewModel.Create(x)));
        }

        public BistCountersViewModel(APhyBist bist)
        {
            _bist = bist;
            _aPhyPort = bist.Port;
            Counters = new ObservableCollection<APhyCounterViewModel>(bist.Counters.Select(x => APhyCounterViewModel.Create(x)));
        }

        #region /////// Data Model Bindings/////////

        private ObservableCollection<APhyCounterViewModel> _counters = new ObservableCollection<APhyCounterViewModel>();
        public ObservableCollection<APhyCounterViewModel> Counters
        {
            get => _counters;
            set => SetProperty(ref _counters, value);
        }

        public string WarningMessage
        {
            get
            {
                // The message is chosen from the bist's runtime type; any other type gives an
                // empty string.
                if (_bist is APhyBistTx)
                {
                    return "Whenever you reset counters on the BIST Generator you also need to reset counters on the BIST Analyzer on the peer chip";
                }
                if (_bist is APhyBistRx)
                {
                    return "Whenever you reset counters on the BIST Analyzer you also need to reset counters on the BIST Generator on the peer chip";
                }
                return string.Empty;
            }
        }

        #endregion

        #region ///////// Commands //////////

        /// <summary>
        /// Each read creates a new command, and reset and refresh happen in that order on one
        /// background task.
        /// </summary>
        public ICommand ResetCountersCommand => new RelayCommand(() =>
        {
            Task.Run(() =>
            {
                _bist?.ResetCounters();
                InvokeUI(() => Refresh());
            });
        });

        #endregion

        #region /////// methods ////////

        /// <summary>
        /// Asks each counter view model to reload its own value; an empty collection does nothing.
        /// </summary>
        public void Refresh()
        {
            foreach (var counter in Counters)
            {
                counter.Refresh();
            }
        }

        #endregion
    }

    #endregion
}
