using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// The points of one target on one chip, oldest first. How it is drawn (colour, style, group,
    /// averaging, threshold, active) is the target's; Scale starts from the target's. Edits raise
    /// no event; RaiseCollectionChanged announces them as a reset.
    /// </summary>
    public class CustomMonitorSeries : IEnumerable<CustomMonitorPoint>, INotifyCollectionChanged
    {
        private readonly LinkedList<CustomMonitorPoint> _points = new LinkedList<CustomMonitorPoint>();
        private int _added;

        public CustomMonitorSeries(CustomMonitorTargetConfig target, string portName, string deviceName, string chipName)
        {
            Target = target;
            PortName = portName;
            DeviceName = deviceName;
            ChipName = chipName;
            Scale = target.Scale ?? 1.0;
        }

        public CustomMonitorSeries(CustomMonitorTargetConfig target, Chip chip)
            : this(target, chip.CustomMonitoringPortName(), chip.Unit?.Name, chip.Name)
        {
            Chip = chip;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public CustomMonitorTargetConfig Target { get; }

        /// <summary>
        /// Null for a series loaded from a log.
        /// </summary>
        public Chip Chip { get; }

        public string PortName { get; }

        public string DeviceName { get; }

        public string ChipName { get; }

        public string Name => Target.Name;

        public string Color => Target.Color;

        public CustomMonitorLineStyle Style => Target.Style;

        public string Group => Target.Group;

        public int? Average => Target.Average;

        public bool Accumulate => Target.Accumulate;

        public double? Threshold => Target.Threshold;

        public bool ThresholdKeepAlert => Target.ThresholdKeepAlert;

        public double Scale { get; set; }

        /// <summary>
        /// An inactive target is not read while monitoring.
        /// </summary>
        public bool IsActive
        {
            get => Target.IsActive;
            set => Target.IsActive = value;
        }

        /// <summary>
        /// The user comments shown as a series of labels.
        /// </summary>
        public bool IsComments { get; set; }

        /// <summary>
        /// The first SamplesOffset points added since the last Clear are not taken.
        /// </summary>
        public bool PointShouldBeIgnored => _added < Target.SamplesOffset;

        public int Count => _points.Count;

        public void AddLast(CustomMonitorPoint point)
        {
            _points.AddLast(point);
            _added++;
        }

        public void RemoveFirst() => _points.RemoveFirst();

        public void Clear()
        {
            _points.Clear();
            _added = 0;
        }

        public void RaiseCollectionChanged() => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        /// <summary>
        /// The same target of the same chip.
        /// </summary>
        public bool Matches(CustomMonitorSeries other) => other != null && Chip == other.Chip && Name == other.Name;

        public IEnumerator<CustomMonitorPoint> GetEnumerator() => _points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
