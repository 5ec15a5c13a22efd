/*
 * Base node with incoming and outgoing connectors, an Id, a size and a position. Setting a
 * coordinate to a new value publishes a GraphNodePropertyChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Privito.Common.PubSubEvents;

namespace ValUE.Business.Graphs {
    public abstract class GraphNode {
        private int _xPosition;
        private int _yPosition;

        public Graph Graph { get; set; }

        public abstract IEnumerable<IGraphConnector> ToConnectors { get; }
        public abstract IEnumerable<IGraphConnector> FromConnectors { get; }

        public string Id { get; set; }

        public int XPosition {
            get { return _xPosition; }
            set {
                SetProperty(ref _xPosition, value);
            }
        }

        public int YPosition {
            get { return _yPosition; }
            set {
                SetProperty(ref _yPosition, value);
            }
        }

        /// <summary>
        /// Width and Height are plain properties and publish no change event.
        /// </summary>
        public uint Width { get; set; }
        public uint Height { get; set; }

        /// <summary>
        /// Returns false and raises nothing when the value is unchanged. Otherwise it stores the
        /// value, calls the OnPropertyChanged hook, then publishes the event with the previous
        /// value, so a layout pass that moves a node in both X and Y publishes two events.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            if (object.Equals(storage, value))
                return false;

            var oldValue = storage;
            storage = value;
            OnPropertyChanged(propertyName);
            RaisePropertyChanged(propertyName, oldValue);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null, object oldValue = null) {
            EventAggregator.Publish(new GraphNodePropertyChangedEvent { Entity = this, PropertyName = propertyName, OldValue = oldValue });
        }
    }
}
