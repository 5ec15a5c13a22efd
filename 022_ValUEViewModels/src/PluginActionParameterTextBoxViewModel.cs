/*
 * Free-text editor for a parameter, validated by PluginActionParameterValidatorAttribute, which is
 * configured with the parameter.
 */
using System.ComponentModel.DataAnnotations;
using Tools.Mvvm;
using Privito.Common;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterTextBoxViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterTextBoxViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
            // Validation runs once at construction, so an invalid starting value is flagged
            // straight away.
            InitValidator<PluginActionParameterValidatorAttribute>(nameof(Value), v => v.Parameter = parameter.Parameter);
            ValidateProperty(nameof(Value));
        }

        [PluginActionParameterValidator]
        public string Value
        {
            get { return ParameterModel.Parameter.ValueString; }
            set
            {
                // The text is stored as entered, with no trimming and no null handling, and is
                // then validated again.
                ParameterModel.Parameter.Value = value;
                ValidateProperty(nameof(Value));
            }
        }

        protected override void OnParameterValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }


    }
}
