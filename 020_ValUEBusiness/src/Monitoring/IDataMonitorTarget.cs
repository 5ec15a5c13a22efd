/*
 * Contract for a monitored target. Init receives the session, and the other hooks cover the stages
 * of one sample: querying its modes and data with a context, calculating on it, and producing its
 * fields.
 */
using System.Collections.Generic;

namespace ValUE.Business.Monitoring {
   public interface IDataMonitorTarget {
      void Init(DataMonitorSession session);
      void BeforeGetSample();
      void QueryModes(DataMonitorSample sample, DataMonitorContext context);
      void QueryData(DataMonitorSample sample, DataMonitorContext context);
      void AfterGetSample();
      void Calculate(DataMonitorSample sample);
      IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample);
   }
}
