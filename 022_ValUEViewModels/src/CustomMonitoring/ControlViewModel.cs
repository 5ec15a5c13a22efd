/*
 * Holds a control set once at construction and exposes its Type and Name, while subclasses cast
 * Control to their concrete control type.
 */
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class ControlViewModel : ViewModelBaseExtended
    {
        public BaseControl Control { get; private set; }

        public ControlViewModel(BaseControl control)
        {
            Control = control;
        }

        public ControlType Type { get { return Control.Type; } }

        public string Name { get { return Control.Name; } }
    }
}
