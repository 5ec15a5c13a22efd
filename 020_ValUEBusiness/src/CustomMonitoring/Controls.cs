/*
 * Two BaseControl subclasses: a combo box holding string choices and a group box holding nested
 * controls. Each constructor rejects a null name, turns a null collection into an empty one, and
 * reports its kind through the overridden Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.CustomMonitoring
{
    public class ComboBoxControl : BaseControl
    {
        public string SelectedValue { get; set; }
        public List<string> Items { get; set; } = new List<string>();

        public ComboBoxControl(string name, IEnumerable<string> values = null, string selectedValue = null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Items.AddRange(values ?? new List<string>());
            // The selection is kept only if it matches an item, otherwise it becomes string.Empty;
            // e.g. items {"a","b"} with "c" or null selects "".
            SelectedValue = Items.FirstOrDefault(x => x == selectedValue) ?? string.Empty;
        }

        public override ControlType Type => ControlType.COMBO_BOX;
    }

    public class GroupBoxControl : BaseControl
    {
        public IEnumerable<BaseControl> Items { get; set; }

        public GroupBoxControl(string name, List<BaseControl> items)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Items = items ?? Enumerable.Empty<BaseControl>().ToList();
        }

        public override ControlType Type => ControlType.GROUP_BOX;
    }
}
