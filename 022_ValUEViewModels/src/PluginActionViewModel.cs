/*
 * Exposes one plugin action to the UI: it builds a parameter view model per business parameter and
 * runs or cancels the action by command. Its state properties are computed from the business
 * action on each read. The constructor therefore subscribes to execution events of any action in
 * the same plugin, and to value changes of parameters of this action or its init action. Each of
 * these handlers only re-raises change notifications through UpdateOperations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Tools.Mvvm;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionViewModel : ViewModelBaseExtended
    {
        private bool _isExpanded;

        public PluginActionViewModel(PluginViewModel plugin, ValUE.Business.Plugins.PluginAction action)
        {
            this.PluginModel = plugin;
            this.Action = action;
            // Built once with ToArray, so the same parameter view models are reused;
            // ConfigurableParameters filters them again on every read.
            this.Parameters = action.Parameters.Select(x => new PluginActionParameterViewModel(this, x)).ToArray();
            // The initial expansion comes from the business action; the setter afterwards changes
            // only this view model's field.
            this.IsExpanded = action.IsExpanded;
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<ValUE.Business.Plugins.PluginActionExecutingEvent>(e => e.Action.Plugin == this.Action.Plugin, e => UpdateOperations());
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<ValUE.Business.Plugins.PluginActionExecutedEvent>(e => e.Action.Plugin == this.Action.Plugin, e => UpdateOperations());
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<ValUE.Business.PluginActionParameterValueChangedEvent>(e => e.Parameter.Action == this.Action || e.Parameter.Action == this.Action.InitAction, e => UpdateOperations());
        }

        public PluginViewModel PluginModel { get; }
        public ValUE.Business.Plugins.PluginAction Action { get; }
        public IEnumerable<PluginActionParameterViewModel> Parameters { get; }
        public IEnumerable<PluginActionParameterViewModel> ConfigurableParameters => this.Parameters.Where(x => x.IsConfigurable).ToArray();

        public object ReturnValue => this.Action.ReturnValue;
        public bool IsResultAvailable => this.Action.ReturnType != typeof(void);


        public string Title => Action.Title;
        public string Description => Action.Config.Description;
        public bool IsInitAction => Action.IsInitAction;

        public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }

        /// <summary>
        /// The Execute button is hidden for init actions and for actions that have any parameter
        /// using the buttons template.
        /// </summary>
        public bool IsExecuteVisible => !IsInitAction && !Parameters.Any(x => x.Parameter.IsButtonsTemplate);
        public bool CanExecute => Action.CanExecute;
        public bool IsExecuting => Action.IsExecuting;

        public ICommand ExecuteCommand => new RelayCommand(Execute);
        /// <summary>
        /// async void, so the RelayCommand returns at the first await and nothing observes the
        /// returned task.
        /// </summary>
        public async void Execute()
        {
            await Action.ExecuteAsync();
        }

        public bool IsCancelVisible => this.Action.IsCancellable;
        /// <summary>
        /// Cancel is offered only while a cancellable action is running.
        /// </summary>
        public bool CanCancel => IsCancelVisible && Action.IsExecuting;

        public ICommand CancelCommand => new RelayCommand(Cancel);
        public void Cancel()
        {
            this.Action.Cancel();
        }

        /// <summary>
        /// Only raises notifications; the listed properties read the business action again when
        /// bound controls fetch them.
        /// </summary>
        private void UpdateOperations()
        {
            this.RaisePropertyChanged(nameof(CanExecute));
            this.RaisePropertyChanged(nameof(CanCancel));
            this.RaisePropertyChanged(nameof(IsResultAvailable));
            this.RaisePropertyChanged(nameof(ReturnValue));
            this.RaisePropertyChanged(nameof(IsExecuting));
        }
    }
}
