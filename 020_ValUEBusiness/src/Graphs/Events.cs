/*
 * Event payloads for changes to graph entities: a general property change holding the entity,
 * property name and old and new values, plus line and node specific variants.
 */
namespace ValUE.Business.Graphs {
    public class GraphEntityPropertyChangedEvent {
        public string PropertyName { get; set; }
        public object Entity { get; set; }
        public object NewValue { get; set; }
        public object OldValue { get; set; }
    }

    public class LinkChangedEvent : GraphEntityPropertyChangedEvent {
        public LinkChangedEvent(GraphLine link, string propertyName) {
            Entity = link;
            PropertyName = propertyName;
        }

        public GraphLine Link { get { return (GraphLine)Entity; } }
    }

    public class GraphNodePropertyChangedEvent : GraphEntityPropertyChangedEvent { }
}
