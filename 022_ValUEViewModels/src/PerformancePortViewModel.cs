/*
 * Exposes one port's name and exchange metrics for display. The getters read the port's transport
 * metrics live, so nothing is cached. Refresh raises change notifications so that views re-read
 * the values. Clear resets the metrics and then refreshes.
 */
using System.Windows.Input;
using ValUE.Business;
using Tools.Mvvm;
using Privito.Common;

namespace ValUE.ViewModels
{
    public class PerformancePortViewModel : ViewModelBaseExtended
    {
        public Port Port { get; }

        public PerformancePortViewModel(Port port)
        {
            Port = port;
        }

        public string Name { get { return Port.Name; } }

        public long ExchangesCount { get { return Port.Transports.Metrics.ExchangesCount; } }

        public int LatencyAvg { get { return Port.Transports.Metrics.ExchangeLatency; } }

        public int LatencyMin { get { return Port.Transports.Metrics.ExchangeLatencyMin; } }

        public int LatencyMax { get { return Port.Transports.Metrics.ExchangeLatencyMax; } }

        public void Refresh()
        {
            RaisePropertyChanged(nameof(ExchangesCount));
            RaisePropertyChanged(nameof(LatencyAvg));
            RaisePropertyChanged(nameof(LatencyMin));
            RaisePropertyChanged(nameof(LatencyMax));
        }

        public ICommand ClearCommand
        {
            get { return new RelayCommand(Clear); }
        }

        public void Clear()
        {
            // Metrics are cleared before Refresh so that the re-read values already show the
            // reset.
            Port.Transports.ClearMetrics();
            Refresh();
            
        }
    }
}
