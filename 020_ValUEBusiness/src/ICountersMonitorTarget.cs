/*
 * Target a counters monitor reads: it lists counters, can be started, returns samples and has a
 * hook for after each sample.
 */
using System.Collections.Generic;

namespace ValUE.Business
{
    public interface ICountersMonitorTarget
    {
        IEnumerable<Counter> Counters { get; }

        CountersSample GetSample();
        void AfterGetSample();

        bool Start();
    }
}
