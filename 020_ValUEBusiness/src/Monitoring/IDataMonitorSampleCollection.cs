/*
 * Collection of monitor samples that raises change notifications. Samples are added at the end and
 * removed from the front, and callers can raise a change notification directly.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValUE.Business.Monitoring {
   public interface IDataMonitorSampleCollection : ICollection<IDataMonitorSample>, INotifyCollectionChanged {
      void AddLast(IDataMonitorSample sample);
      void RemoveFirst();
      void RaiseCollectionChanged();
   }
}
