/*
 * Concrete chart view model whose overrides are all empty. The base class still stores each
 * setting on Scope, raises property changes and manages series, but nothing on the chart side
 * reacts to samples, logs or setting changes here.
 */
using System.Collections.Generic;
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class CustomMonitorChartViewModel : CustomMonitorChartViewModelBase
    {
        public CustomMonitorChartViewModel(CustomMonitorViewModel owner, CustomMonitorScopeConfig scope, IEnumerable<CustomMonitorSeries> series)
            : base(owner, scope, series)
        {
        }

        /// <summary>
        /// Samples passed here are discarded, so points reach the series only through the base
        /// HandleDataFrame.
        /// </summary>
        public override void OnSampleReceived(IEnumerable<CustomMonitorSample> frames)
        {
        }

        public override void HandleLogsLoaded()
        {
        }

        public override void HandleUpdateControls(bool skipSeriesUpdate)
        {
        }

        protected override void HandleShowLegendChanged(bool newValue)
        {
        }

        protected override void HandleShowThresholdLabelsChanged(bool value)
        {
        }

        protected override void HandleLogarithmicChange(bool newValue)
        {
        }

        protected override void HandleYMaxChanged(double? yMax)
        {
        }

        protected override void HandleYMinChanged(double? yMin)
        {
        }

        protected override void HandleClearCaptureScopeData()
        {
        }
    }
}
