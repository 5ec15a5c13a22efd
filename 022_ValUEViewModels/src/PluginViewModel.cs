using System;
using System.Windows.Input;

using Privito.Common;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Mvvm;
using Tools.Scripting;

using ValUE.Common;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    /// <summary>
    /// Specialized view model for plugins.
    /// </summary>
    public abstract class PluginViewModel : ViewModelBaseExtended
    {
        /// <summary>
        /// Plugin instance.
        /// </summary>
        public Plugin Plugin
        {
            get;
        }

        public string Title
        {
            get { return Plugin.Title; }
        }

        public string Description
        {
            get { return Plugin.Config.Description; }
        }

        public Exception LoadError
        {
            get { return Plugin.LoadError; }
        }

        public bool ShowExecuteAll
        {
            get { return Plugin.Config.ShowExecuteAll; }
        }

        public bool ShowSearch
        {
            get { return Plugin.Config.ShowSearch; }
        }

        public bool ShowFilters
        {
            get { return Plugin.Config.ShowFilters; }
        }

        public bool ShowOutput
        {
            get { return Plugin.Config.ShowOutput; }
        }

        /// <summary>
        /// Console output
        /// </summary>
        private string _output = string.Empty;

        /// <summary>
        /// Constructs a PluginViewModel.
        /// </summary>
        /// <param name="plugin">Plugin instance</param>
        public PluginViewModel(Plugin plugin)
        {
            Plugin = plugin;

            // Raises change notifications once at construction so bindings read the current plugin
            // state before any load event arrives.
            Update();

            // Only load events for this same Plugin instance trigger a refresh, so reloading one
            // plugin leaves the other view models untouched.
            PubSubEvents.EventAggregator.Subscribe<PluginLoadedEvent>(e => e.Plugin == Plugin, e => { Update(); });
            PubSubEvents.EventAggregator.Subscribe<ConsoleRedirectMessageEvent>(HandleConsoleRedirectMessageEvent);
        }

        /// <summary>
        /// Gets or sets the console output.
        /// </summary>
        public string Output
        {
            get { return _output; }
            set { SetProperty(ref _output, value); }
        }

        /// <summary>
        /// Clear the output command.
        /// </summary>
        public ICommand ClearOutputCommand
        {
            // Each read builds a new RelayCommand, so callers should not rely on getting the same
            // instance twice.
            get { return new RelayCommand(ClearOutput); }
        }

        /// <summary>
        /// Clear output command execution.
        /// </summary>
        private void ClearOutput()
        {
            Output = string.Empty;
        }

        /// <summary>
        /// Copy output to clipboard.
        /// </summary>
        public ICommand CopyOutputCommand
        {
            get { return new RelayCommand(CopyOutput); }
        }

        /// <summary>
        /// Copy output to clipboard command execution.
        /// </summary>
        private void CopyOutput()
        {
            GuiFramework.SetClipboardData(Output);
        }

        /// <summary>
        /// Indicate whether the reload button should be shown or not.
        /// </summary>
        public bool ShowReload
        {
            // The reload button is shown only in the RnD edition.
            get { return ValUEEnv.Edition.IsRnD(); }
        }

        /// <summary>
        /// Reload the plugin command.
        /// </summary>
        public ICommand ReloadCommand
        {
            get { return new RelayCommand(Reload); }
        }

        /// <summary>
        /// Reload plugin command execution.
        /// </summary>
        public void Reload()
        {
            // Reloading goes through the definition; the view refreshes only when the resulting
            // PluginLoadedEvent reaches the subscription above.
            Plugin.Definition.Load();
        }

        /// <summary>
        /// Loads the plugin properties.
        /// </summary>
        protected virtual void Update()
        {
            // Description and ShowFilters are not re-raised here, so views bound to them keep the
            // values read before a reload.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(LoadError));
            RaisePropertyChanged(nameof(ShowExecuteAll));
            RaisePropertyChanged(nameof(ShowSearch));
            RaisePropertyChanged(nameof(ShowOutput));
        }

        private void HandleConsoleRedirectMessageEvent(ConsoleRedirectMessageEvent e)
        {
            // Output is shared only when the message names no assembly or comes from this plugin's
            // script assembly; messages from other plugins are dropped.
            if (e.TagAssembly == null || e.TagAssembly == Plugin.Script.Type.Assembly)
            {
                // The event can arrive off the UI thread, so the append is marshalled through
                // InvokeUI before the bound Output changes.
                InvokeUI(() => Output += e.Message);
            }
        }

        /// <summary>
        /// Creates a plugin view model based on its type.
        /// </summary>
        /// <param name="plugin">Plugin instance</param>
        /// <returns>Plugin view model.</returns>
        public static PluginViewModel Create(Plugin plugin)
        {
            // Every PluginType needs a case here; any other value throws instead of returning
            // null.
            switch (plugin.Type)
            {
                case PluginType.Actions: return new PluginActionsViewModel(plugin);
                case PluginType.Monitoring: return new PluginMonitoringViewModel(plugin);
                default:
                    throw new Exception($"Unknown plugin type: {plugin.Type}.");
            }
        }
    }
}
