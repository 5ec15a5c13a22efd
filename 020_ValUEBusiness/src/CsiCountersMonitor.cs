/*
 * Reads and resets the counters of a CSI port. Each monitor supplies, through CreateTarget, a
 * target whose read delegate picks the CSI API call that fetches counters: the plain call for a
 * port, or the sink A2I call for the A2I monitor. Resets go through Try, which logs a failure and
 * returns false instead of throwing. The target builds its CsiCounter list lazily from the first
 * successful read, then updates matching counters and returns a sample keyed by counter name on
 * every later read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValUE.Business.Csi;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    /// <summary>
    /// Monitors the counters of a CSI port (source or sink block).
    /// </summary>
    public class CsiCountersMonitor : CountersMonitor
    {
        public CsiCountersMonitor(CsiPort port) : base(port)
        {
        }

        public CsiPort CsiPort => (CsiPort)Port;

        public override string Name => $"{CsiPort} Counters";

        /// <summary>
        /// The delegate is the only difference between targets; the A2I monitor overrides this with
        /// GetCsiSnkA2iCounters.
        /// </summary>
        protected override ICountersMonitorTarget CreateTarget() => new CsiCountersMonitorTarget((CsiPort)Port, api => api.GetCsiCounters());

        /// <summary>
        /// Freezes (true) or releases (false) the source block's counters; false when it failed.
        /// </summary>
        public bool ResetSrcCounters(bool reset) => Try(() => CsiPort.Api.ResetCsiSrcCounters(reset));

        public bool ResetSnkAllCounters(bool reset) => Try(() => CsiPort.Api.ResetCsiSnkAllCounters(reset));

        /// <summary>
        /// Any exception from the reset call is logged under the chip's port name with this
        /// monitor's Name, and the caller gets false.
        /// </summary>
        protected bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Logs.Get(CsiPort.ChipPortName).Warn($"Failed to reset {Name}.", ex);
                return false;
            }
        }
    }

    /// <summary>
    /// Monitors the A2I (A-PHY to CSI) counters of a VA7044 sink.
    /// </summary>
    public class CsiA2iCountersMonitor : CsiCountersMonitor
    {
        public CsiA2iCountersMonitor(CsiPort port) : base(port)
        {
        }

        public override string Name => "A2I Counters";

        protected override ICountersMonitorTarget CreateTarget() => new CsiCountersMonitorTarget((CsiPort)Port, api => api.GetCsiSnkA2iCounters());

        /// <summary>
        /// Freezes (true: every block bit) or releases (false) the A2I counters.
        /// </summary>
        public bool ResetA2iCounters(bool reset) => Try(() => CsiPort.Api.ResetCsiSnkA2iCounters(reset ? byte.MaxValue : (byte)0));
    }

    /// <summary>
    /// Reads a CSI port's counters; the counter list is built from the first read.
    /// </summary>
    public class CsiCountersMonitorTarget : ICountersMonitorTarget
    {
        private readonly CsiPort _port;
        private readonly Func<CsiApi, IEnumerable<Privito.Discovering.CounterInfo>> _read;
        private List<CsiCounter> _counters;

        public CsiCountersMonitorTarget(CsiPort port, Func<CsiApi, IEnumerable<Privito.Discovering.CounterInfo>> read)
        {
            _port = port;
            _read = read;
        }

        public IEnumerable<Counter> Counters
        {
            get
            {
                // First access reads so that the list exists; a failed read leaves _counters null,
                // so the next access retries, while a read that returns nothing makes an empty
                // list and stops retrying.
                if (_counters == null)
                    Read();
                return _counters ?? Enumerable.Empty<Counter>();
            }
        }

        public CountersSample GetSample()
        {
            var sample = new CountersSample { TimeStamp = DateTime.Now };
            // Values are keyed by name alone, so when two infos share a name the later one's value
            // is kept.
            foreach (var info in Read())
                sample.Values[info.Name] = info.Value;
            return sample;
        }

        public void AfterGetSample()
        {
        }

        public bool Start() => true;

        private Privito.Discovering.CounterInfo[] Read()
        {
            try
            {
                var infos = _read(_port.Api).ToArray();
                // The counter list is fixed by the first successful read; counters that only
                // appear later get no CsiCounter but still reach the sample.
                _counters ??= infos.Select(x => new CsiCounter(_port, x.Name) { Category = x.Category, SubCategory = x.SubCategory }).ToList();
                foreach (var info in infos)
                {
                    // Matching needs name and subcategory, so same-named counters in different
                    // subcategories keep separate values.
                    var counter = _counters.FirstOrDefault(x => x.Name == info.Name && x.SubCategory == info.SubCategory);
                    if (counter != null)
                        counter.Value = info.Value;
                }
                return infos;
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed to read counters.", ex);
                // GetSample then yields a timestamped sample with no values, and every counter
                // keeps its last reading.
                return new Privito.Discovering.CounterInfo[0];
            }
        }
    }
}
