/*
 * Callers grow the window with AddLast and trim it with RemoveFirst; the base class creates and
 * holds the underlying collection and forwards the ICollection members to it, so subclasses choose
 * only how the oldest sample is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Chart sample window over a list. Edits raise no event; RaiseCollectionChanged announces
    /// them all at once as a reset.
    /// </summary>
    public class DataMonitorSampleList : DataMonitorSampleCollection<List<IDataMonitorSample>>
    {
        /// <summary>
        /// RemoveAt(0) shifts every later sample down, so each drop costs time in proportion to
        /// Count; on an empty list it throws.
        /// </summary>
        public override void RemoveFirst() => Items.RemoveAt(0);
    }

    /// <summary>
    /// Chart sample window over a linked list, where dropping the oldest sample costs nothing.
    /// </summary>
    public class DataMonitorSampleLinkedList : DataMonitorSampleCollection<LinkedList<IDataMonitorSample>>
    {
        public override void AddLast(IDataMonitorSample sample) => Items.AddLast(sample);

        /// <summary>
        /// Throws InvalidOperationException when the list is empty.
        /// </summary>
        public override void RemoveFirst() => Items.RemoveFirst();
    }

    public abstract class DataMonitorSampleCollection<TItems> : IDataMonitorSampleCollection
        where TItems : ICollection<IDataMonitorSample>, new()
    {
        /// <summary>
        /// The new() constraint lets the base class create the collection itself.
        /// </summary>
        protected TItems Items { get; } = new TItems();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => Items.Count;

        public bool IsReadOnly => false;

        public virtual void AddLast(IDataMonitorSample sample) => Items.Add(sample);

        public abstract void RemoveFirst();

        public void RaiseCollectionChanged() => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        /// <summary>
        /// Routed through AddLast so that ICollection callers also reach a subclass's override.
        /// </summary>
        public void Add(IDataMonitorSample item) => AddLast(item);

        /// <summary>
        /// Like other edits, listeners learn of this only from RaiseCollectionChanged.
        /// </summary>
        public void Clear() => Items.Clear();

        public bool Contains(IDataMonitorSample item) => Items.Contains(item);

        public void CopyTo(IDataMonitorSample[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);

        public bool Remove(IDataMonitorSample item) => Items.Remove(item);

        public IEnumerator<IDataMonitorSample> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
