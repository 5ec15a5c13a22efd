/*
 * Describes a named action with a callback and a priority, and Actions can hold further
 * GraphAction entries. The two-argument constructor stores the description as Name.
 */
using System;
using System.Collections.Generic;

namespace ValUE.Business.Graphs {
    public class GraphAction {

        public GraphAction() {

        }

        public GraphAction(string description, Action callback) {
            this.Name = description;
            this.Callback = callback;
        }

        public int Priority { get; set; }
        public string Name { get; set; }
        public Action Callback { get; set; }

        public IEnumerable<GraphAction> Actions { get; set; }

    }
}
