/*
 * Lets a parameter's value be picked from its option list. The selected option is derived each
 * time from the current value rather than stored.
 */
using System.Linq;
using System.Collections.Generic;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterComboBoxViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterComboBoxViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
            EventAggregator.Subscribe<PluginActionParameterOptionsChangedEvent>(e => e.Parameter == ParameterModel.Parameter,
                e =>
                {
                    RaisePropertyChanged(nameof(Options));
                    // New options can change which option matches the current value, so
                    // SelectedOption is re-announced along with Options.
                    RaisePropertyChanged(nameof(SelectedOption));
                });
        }

        public IEnumerable<PluginActionParameterOption> Options { get { return ParameterModel.Parameter.Options; } }

        public PluginActionParameterOption SelectedOption
        {
            // The first option whose Value equals the parameter's value is selected, and the
            // result is null when none matches.
            get{ return Options.FirstOrDefault(x => x.Value.Equals(ParameterModel.Parameter.Value));}
            // Clearing the selection sets the parameter's value to null.
            set{ ParameterModel.Parameter.Value = value != null ? value.Value : null;}
        }

        protected override void OnParameterValueChanged()
        {
            RaisePropertyChanged(nameof(SelectedOption));
        }
    }
}
