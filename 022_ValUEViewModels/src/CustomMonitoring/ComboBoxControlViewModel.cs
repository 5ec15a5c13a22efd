/*
 * Wraps a ComboBoxControl for binding, passing SelectedValue reads and writes straight to the
 * wrapped control and exposing that control's Items list.
 */
using System.Collections.Generic;
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class ComboBoxControlViewModel : ControlViewModel
    {
        public ComboBoxControl Item { get { return Control as ComboBoxControl; } }

        public ComboBoxControlViewModel(ComboBoxControl control) : base(control)
        {
            SelectedValue = control.SelectedValue;
        }

        public string SelectedValue
        {
            get { return Item.SelectedValue; }
            set
            {
                // Only a differing value is written and announced, so setting the current
                // selection again raises no property change.
                if (Item.SelectedValue != value)
                {
                    Item.SelectedValue = value;
                    RaisePropertyChanged(nameof(SelectedValue));
                }
            }
        }

        public IEnumerable<string> Items { get { return Item.Items; } }
    }
}
