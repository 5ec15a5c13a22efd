/*
 * Exposes a parameter's options for a list of check boxes. Options is re-announced whenever an
 * options-changed event arrives for this exact parameter.
 */
using System.Collections.Generic;
using Privito.Common.PubSubEvents;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionParameterCheckBoxesViewModel : PluginActionParameterPresenterViewModel
    {
        public PluginActionParameterCheckBoxesViewModel(PluginActionParameterViewModel parameter) : base(parameter)
        {
            // The filter compares against this editor's own parameter, so option changes on other
            // parameters are ignored.
            EventAggregator.Subscribe<PluginActionParameterOptionsChangedEvent>(e => e.Parameter == ParameterModel.Parameter,
                e =>
                {
                    RaisePropertyChanged(nameof(Options));
                });
        }

        public IEnumerable<PluginActionParameterOption> Options { get { return ParameterModel.Parameter.Options; } }
    }
}
