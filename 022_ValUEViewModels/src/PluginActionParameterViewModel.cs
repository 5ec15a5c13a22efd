/*
 * Wraps one business plugin action parameter for the UI: its read-only properties pass through to
 * Parameter, and the constructor links it to its owning action view model and builds a presenter
 * for it.
 */
using System;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class PluginActionParameterViewModel : ViewModelBaseExtended
    {
        public PluginActionParameterViewModel(PluginActionViewModel action, ValUE.Business.Plugins.PluginActionParameter parameter)
        {
            this.ActionModel = action;
            this.Parameter = parameter;
            // Assigned last because the factory receives this object and may read ActionModel or
            // Parameter.
            this.Presenter = PluginActionParameterPresenterViewModel.Create(this);
        }

        public string Name => this.Parameter.Name;
        public Type Type => this.Parameter.Type;
        public string Title => this.Parameter.Title;
        public bool IsConfigurable => this.Parameter.IsConfigurable;
        public bool IsCancellationToken => this.Parameter.IsCancellationToken;
        public bool IsValid => this.Parameter.IsValid;

        public PluginActionViewModel ActionModel { get; }
        public ValUE.Business.Plugins.PluginActionParameter Parameter { get; }
        public PluginActionParameterPresenterViewModel Presenter { get; }
    }
}
