using System.Collections.ObjectModel;
using System.Windows.Input;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// The counters of one port's monitor: Init builds the counter view models, and every sample
    /// the monitor reads updates their values by counter name.
    /// </summary>
    public abstract class PortCountersViewModel : ViewModelBaseExtended
    {
        private bool _isExpanded = true;

        protected PortCountersViewModel(CountersMonitor monitor)
        {
            Monitor = monitor;
            Init();
            Monitor.SampleReceived += HandleSampleReceived;
            // The screen's toolbar follows the running state of every port's monitor.
            EventAggregator.Subscribe<TaskStartedEvent>(e => e.Task == Monitor, e => EventAggregator.Publish(new UpdateToolBar { Entity = this }));
            EventAggregator.Subscribe<TaskFinishedEvent>(e => e.Task == Monitor, e => EventAggregator.Publish(new UpdateToolBar { Entity = this }));
        }

        public CountersMonitor Monitor { get; }

        public virtual string Name => Monitor.Name;

        public ObservableCollection<CounterViewModel> Counters { get; protected set; }

        public bool IsRunning => Monitor.IsRunning;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Reads the counters once.
        /// </summary>
        public ICommand RefreshCommand => new RelayCommand(() => Monitor.Start(true));

        public ICommand StartCommand => new RelayCommand(() => Monitor.Start());

        public ICommand StopCommand => new RelayCommand(() => Monitor.Cancel());

        protected abstract void Init();

        private void HandleSampleReceived(CountersSample sample)
        {
            InvokeUI(() =>
            {
                foreach (var counter in Counters)
                {
                    counter.Value = sample.Values.TryGetValue(counter.Name, out var value) ? value : null;
                }
            });
        }
    }
}
