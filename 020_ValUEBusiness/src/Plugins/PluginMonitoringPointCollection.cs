/*
 * Holds plugin monitoring points in a linked list and lets callers raise collection-change
 * notifications by hand, because adding to a LinkedList raises none by itself.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Privito.Common.Database;

namespace ValUE.Business.Plugins
{
    public class PluginMonitoringPointCollection : LinkedList<PluginMonitoringPoint>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void RaiseNotification(NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Reset)
        {
            // Add reports the value of the last node, so call it right after appending to a
            // non-empty list. Any action other than Add or Reset is reported as Reset.
            var eventArgs = action switch
            {
                NotifyCollectionChangedAction.Reset => new NotifyCollectionChangedEventArgs(action),
                NotifyCollectionChangedAction.Add => new NotifyCollectionChangedEventArgs(action, Last.Value),
                _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset),
            };
            CollectionChanged?.Invoke(this, eventArgs);
        }
    }
}
