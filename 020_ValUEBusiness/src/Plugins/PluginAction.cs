/*
 * Runs one plugin action by checking its parameters, running the plugin's init action first, and
 * then invoking the named method through the plugin's execution object under a guard. Executing
 * and executed events are published around the call. Parameter values are gathered into an array
 * for the invocation, and output parameters are copied back from it afterwards. Each cancellable
 * run gets a new cancellation token source, so Cancel can signal the running call. Errors are
 * stored in ExecutionError and logged, not rethrown.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PubSubEvents = Privito.Common.PubSubEvents;
using Privito.Common.Logging;
using Privito.Common.Threading;
using ValUE.Common.Logging;

namespace ValUE.Business.Plugins
{
    public class PluginAction
    {
        /// <summary>
        /// Created new on each cancellable run and stays null until the first one, so Cancel does
        /// nothing before then.
        /// </summary>
        private CancellationTokenSource _cts;

        public Plugin Plugin { get; }
        public PluginActionDefinition Definition { get; }
        public PluginActionParameterCollection Parameters { get; }

        public PluginAction(Plugin plugin, PluginActionDefinition definition)
        {
            Plugin = plugin;
            Definition = definition;
            Parameters = new PluginActionParameterCollection(definition.Parameters.Select(x => new PluginActionParameter(this, x)));
        }

        public string Name => Definition.Name;
        public string Title => Definition.Title;
        public PluginActionConfig Config => Definition.Config;
        public Type[] ParameterTypes => Parameters.Select(x => x.Type).ToArray();
        public PluginActionParameter CancellationTokenParameter => Parameters.FirstOrDefault(x => x.IsCancellationToken);
        public Type ReturnType => Definition.ReturnType;
        public object ReturnValue { get; set; }
        public Exception ExecutionError { get; set; }
        /// <summary>
        /// Null when this action is itself the plugin's init action, so Execute does not call
        /// itself.
        /// </summary>
        public PluginAction InitAction => Plugin.InitAction == this ? null : Plugin.InitAction;
        public bool IsInitAction => Plugin.InitAction == this;
        public bool IsCancellable => CancellationTokenParameter != null;

        private ThreadSafeGuard _executingGuard = new ThreadSafeGuard();

        public bool IsExecuting => _executingGuard.IsLocked;

        /// <summary>
        /// False while this action runs, while any parameter is invalid, or while the init action
        /// cannot run. Otherwise, in single mode, it is false if any other action of the plugin is
        /// executing.
        /// </summary>
        public bool CanExecute => IsExecuting || Parameters.Any(x => !x.IsValid) || (InitAction != null && !InitAction.CanExecute)
            ? false : Plugin.Config.SingleMode ? !Plugin.Actions.Any(x => x.IsExecuting) : true;

        public bool IsExpanded
        {
            get
            {
                // The action's setting wins over the plugin's setting. If neither is set and the
                // plugin has exactly one action, the action is shown expanded: both null and a
                // count of 1 gives true.
                if (Config.Expanded.HasValue)
                    return Config.Expanded.Value;
                else if (Plugin.Config.Expanded.HasValue)
                    return Plugin.Config.Expanded.Value;
                else if (Plugin.Actions.Count == 1)
                    return true;
                else
                    return false;
            }
        }

        public Task ExecuteAsync()
        { 
            return Task.Run(() => Execute());
        }

        public void Execute()
        {
            // The init action runs on every call, before this action's parameters are checked. Its
            // own run failures end up in its ExecutionError rather than being thrown.
            InitAction?.Execute();

            if (Parameters.Any(x => !x.IsValid))
                throw new InvalidOperationException("Some action parameters are not valid.");

            // If another run holds the guard, the call returns without running and without
            // publishing any event.
            if (_executingGuard.TryLock())
            {
                ReturnValue = null;
                ExecutionError = null;
                PubSubEvents.EventAggregator.Publish(new PluginActionExecutingEvent(this));
                try
                {
                    if (CancellationTokenParameter != null)
                    {
                        _cts = new CancellationTokenSource();
                        CancellationTokenParameter.Value = _cts.Token;
                    }
                    object[] parameterValue = Parameters.Select(x => x.ValueEffective).ToArray();
                    ReturnValue = Plugin.Execution.Invoke(Name, ParameterTypes, parameterValue, ReturnType, throwInConsole: false);
                    // Copies back the values the invoked method left in the array for output
                    // parameters, skipping progress parameters.
                    for (int i = 0; i < parameterValue.Length; i++)
                    {
                        PluginActionParameter parameter = Parameters[i];
                        if (parameter.IsOutput && !parameter.IsProgress)
                            parameter.Value = parameterValue[i];
                    }
                }
                catch (Exception ex)
                {
                    ExecutionError = ex;
                    string portName = Plugin.Port?.Name;
                    ILog log = portName != null ? Logs.Get(portName) : Logs.Default;
                    // Unwraps only reflection's generic wrapper, recognised by its default
                    // message, so the log shows the underlying error.
                    Exception innerEx = ex is TargetInvocationException targetEx && targetEx.Message == "Exception has been thrown by the target of an invocation." ? targetEx.InnerException : ex;
                    log.Error($"Failed to execute action \"{Title}\".", innerEx);
                }
                finally
                {
                    // Unlocking before publishing lets handlers of the executed event already see
                    // IsExecuting as false.
                    _executingGuard.Unlock();
                    PubSubEvents.EventAggregator.Publish(new PluginActionExecutedEvent(this));
                }
            }
        }

        public void Cancel()
        {
            _cts?.Cancel();
        }
    }
}
