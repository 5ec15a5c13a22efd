/*
 * Binds a boolean plugin parameter to a check box.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Tools.Mvvm;
using Privito.Common;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterCheckBoxViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterCheckBoxViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
        }

        public bool Value
        {
            // A null value or a value that is not a bool reads as false.
            get { return (ParameterModel.Parameter.Value as bool?).GetValueOrDefault(); }
            // This setter raises no notification itself. The view is updated through
            // OnParameterValueChanged when this parameter's value-changed event is published.
            set { ParameterModel.Parameter.Value = value; }
        }

        protected override void OnParameterValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }
    }
}
