/*
 * Read-only display of a parameter's value string, re-announced each time this parameter's
 * value-changed event arrives.
 */
using System.ComponentModel.DataAnnotations;
using Tools.Mvvm;
using Privito.Common;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterTextBlockViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterTextBlockViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
        }

        public string Value
        {
            get { return ParameterModel.Parameter.ValueString; }
        }

        protected override void OnParameterValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }


    }
}
