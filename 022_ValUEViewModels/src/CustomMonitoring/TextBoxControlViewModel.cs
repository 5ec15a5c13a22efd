/*
 * Wraps a text box control, passing Value reads and writes straight to the wrapped control.
 */
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class TextBoxControlViewModel : ControlViewModel
    {
        public TextBoxControl Item { get { return Control as TextBoxControl; } }

        public TextBoxControlViewModel(TextBoxControl control) : base(control)
        {

        }

        public string Value
        {
            get { return Item.Value; }
            set
            {
                // Only a differing value is written and announced, so assigning the current text
                // again raises no property change.
                if (Item.Value != value)
                {
                    Item.Value = value;
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }
    }
}
