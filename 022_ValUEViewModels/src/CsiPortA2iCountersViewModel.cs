/*
 * Counters entry for the A2i monitor: all of the monitor's counters go into one A2i block instead
 * of the General-category block built by the base class.
 */
#region Imports

using System.Collections.ObjectModel;
using System.Linq;
using Tools.Mvvm;
using ValUE.Business;

#endregion

namespace ValUE.ViewModels {
    public class CsiPortA2iCountersViewModel : CsiPortCountersViewModel {
        public CsiPortA2iCountersViewModel(CsiA2iCountersMonitor monitor) : base(monitor) { }

        public CsiA2iCountersMonitor CsiA2iMonitor => (CsiA2iCountersMonitor)Monitor;

        public override string Name => "Packets per Input Ports";

        protected override void Init() {
            // ToArray makes the same counter instances appear both in Counters and in the A2i
            // block.
            var counters = Monitor.Counters.Select(x => new CsiCounterViewModel(x)).ToArray();
            Counters = counters.Cast<CounterViewModel>().ToObservableCollection();
            CounterBlocks = new ObservableCollection<CsiCountersBlockViewModel>() {
                new CsiA2iCountersBlockViewModel(CsiA2iMonitor, counters)
            };
        }
    }
}
