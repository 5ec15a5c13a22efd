/*
 * Radio-button editor that reuses the combo-box option list and selection behaviour without
 * change.
 */
using Tools.Common;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterRadioButtonsViewModel : PluginActionParameterComboBoxViewModel
    {
        public PluginActionParameterRadioButtonsViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
        }
    }
}
