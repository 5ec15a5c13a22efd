/*
 * Contract for a monitoring sample, which exposes only the time it was taken.
 */
using System;

namespace ValUE.Business.Monitoring {
   public interface IDataMonitorSample {
      DateTime Timestamp { get; }
   }
}
