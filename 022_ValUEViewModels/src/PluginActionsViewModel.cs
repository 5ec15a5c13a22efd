/*
 * Lists a plugin's actions with search and group filtering, and runs or stops them together.
 * Update, overriding the base, rebuilds Actions and GroupFilters from the business plugin.
 * VisibleActions is a lazy filter over Actions that is recomputed each time it is enumerated, so a
 * SearchString change or a call to RaisePropertyChangedVisibleActions only needs to raise a
 * notification. Parameter-change and execution events from this plugin refresh the aggregate
 * execute and stop flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Tools.Mvvm;
using PubSubEvents = Privito.Common.PubSubEvents;
using System.Threading;
using System.Dynamic;
using ValUE.Business;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginActionsViewModel : PluginViewModel
    {
        public IEnumerable<PluginActionViewModel> Actions { get; private set; }
        public IEnumerable<PluginActionGroupFilterViewModel> GroupFilters { get; private set; }

        public PluginActionsViewModel(ValUE.Business.Plugins.Plugin plugin)
            : base(plugin)
        {

            PubSubEvents.EventAggregator.Subscribe<PluginActionParameterValueChangedEvent>(e => e.Parameter.Action.Plugin == this.Plugin, e => this.UpdateOperations());
            PubSubEvents.EventAggregator.Subscribe<PluginActionExecutingEvent>(e => e.Action.Plugin == this.Plugin, e => this.UpdateOperations());
            PubSubEvents.EventAggregator.Subscribe<PluginActionExecutedEvent>(e => e.Action.Plugin == this.Plugin, e => this.UpdateOperations());
        }

        private string _searchString = string.Empty;
        /// <summary>
        /// The VisibleActions notification is raised only when SetProperty reports that the text
        /// actually changed.
        /// </summary>
        public string SearchString { get => _searchString; set { if (SetProperty(ref _searchString, value)) RaisePropertyChangedVisibleActions(); } }

        public IEnumerable<PluginActionViewModel> VisibleActions
        {
            get
            {
                foreach (PluginActionViewModel action in this.Actions)
                {
                    // Blank or whitespace-only text disables the title filter; otherwise
                    // string.Contains does an ordinal, case-sensitive match, so "Read" does not
                    // match "read voltage".
                    if (!string.IsNullOrWhiteSpace(SearchString))
                    {
                        if (!action.Title.Contains(SearchString))
                        {
                            continue;
                        }
                    }

                    // With no enabled group filter every action passes; with some enabled, an
                    // action must match at least one. Example: filters A and B are enabled, and an
                    // action matched only by B is shown.
                    var activeGroupFilters = this.GroupFilters.Where(x => x.Enabled);
                    if (activeGroupFilters.Any() && !activeGroupFilters.Any(x => x.Matches(action.Action)))
                    {
                        continue;
                    }

                    yield return action;
                }
            }
        }

        public void RaisePropertyChangedVisibleActions()
        {
            this.RaisePropertyChanged(nameof(VisibleActions));
        }

        public ICommand CollapseAllActionsCommand => new RelayCommand(() => SetActionsExpanded(false));
        public ICommand ExpandAllActionsCommand => new RelayCommand(() => SetActionsExpanded(true));

        private void SetActionsExpanded(bool expanded)
        {
            foreach (var action in this.Actions)
            {
                action.IsExpanded = expanded;
            }
        }

        /// <summary>
        /// True for an empty action list, since All over no items is true.
        /// </summary>
        public bool CanExecuteAll => this.Actions.All(x => x.CanExecute);
        public bool CanStopAll => this.Actions.Any(x => !x.CanExecute);
        public bool HasRunningActions => this.Actions.Any(x => x.Action.IsExecuting);

        public ICommand ExecuteAllCommand => new RelayCommand(this.ExecuteAll);
        CancellationTokenSource _cts;
        /// <summary>
        /// Runs actions one at a time in Actions order, awaiting each before starting the next.
        /// Every call replaces _cts, and StopAll cancelling it ends the loop before the next action
        /// starts.
        /// </summary>
        async private void ExecuteAll()
        {
            _cts = new CancellationTokenSource();

            foreach (var action in this.Actions)
            {
                if (_cts.Token.IsCancellationRequested)
                {
                    break;
                }
                await action.Action.ExecuteAsync();
            }
        }

        public ICommand StopAllCommand => new RelayCommand(StopAll);
        /// <summary>
        /// Cancels the ExecuteAll loop, if one exists, and also calls Cancel on every action,
        /// including the one currently being awaited.
        /// </summary>
        private void StopAll()
        {
            _cts?.Cancel();
            foreach (var action in this.Actions)
            {
                action.Cancel();
            }
        }

        public ICommand ClearSearchCommand => new RelayCommand(this.ClearSearch);
        private void ClearSearch()
        {
            SearchString = string.Empty;
        }

        protected override void Update()
        {
            base.Update();
            // Only actions whose config matches the edition get view models. New view models
            // replace the old ones on every Update, so their expansion state starts again from the
            // business action.
            this.Actions = Plugin.Actions.Where(x => x.Definition.Config.MatchesEdition).Select(x => new PluginActionViewModel(this, x)).ToArray();
            this.GroupFilters = Plugin.ActionGroups.Select(x => new PluginActionGroupFilterViewModel(this, x)).ToArray();

            // GroupFilters is replaced and notified along with Actions and VisibleActions.
            this.RaisePropertyChanged(nameof(Actions));
            this.RaisePropertyChanged(nameof(GroupFilters));
            this.RaisePropertyChangedVisibleActions();
        }

        /// <summary>
        /// Only raises notifications; the three flags are recomputed over Actions when read.
        /// </summary>
        private void UpdateOperations()
        {
            this.RaisePropertyChanged(nameof(CanExecuteAll));
            this.RaisePropertyChanged(nameof(CanStopAll));
            this.RaisePropertyChanged(nameof(HasRunningActions));
        }
    }
}
