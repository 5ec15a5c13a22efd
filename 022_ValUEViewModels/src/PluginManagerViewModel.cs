/*
 * Keeps one view model per known plugin definition. The constructor adds the definitions the
 * plugin manager already has, then handles each definition-loaded event the same way.
 * ProcessPlugin skips a definition that already has a view model, compared with ==, and adds new
 * entries in sorted order on the UI thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tools.Mvvm;
using System.Collections.ObjectModel;
using ValUE.Business.Plugins;

namespace ValUE.ViewModels
{
    public class PluginManagerViewModel : ViewModelBaseExtended
    {
        public ObservableCollection<PluginDefinitionViewModel> Plugins { get; } = new ObservableCollection<PluginDefinitionViewModel>();

        public PluginManagerViewModel()
        {
            RefreshPlugins();
            Privito.Common.PubSubEvents.EventAggregator.Subscribe<PluginDefinitionLoadedEvent>(e =>
            {
                this.ProcessPlugin(e.PluginDefinition);
            });
        }

        /// <summary>
        /// Discovery runs on a thread pool thread, so the command returns at once.
        /// </summary>
        public ICommand ReloadAllCommand => new RelayCommand(() => Task.Run(() => PluginManager.Instance.DiscoverPlugins()));

        private void RefreshPlugins()
        {
            foreach (var plugin in PluginManager.Instance.PluginDefinitions)
            {
                this.ProcessPlugin(plugin);
            }
        }

        private void ProcessPlugin(PluginDefinition plugin)
        {
            PluginDefinitionViewModel vm = this.Plugins.SingleOrDefault(x => x.PluginDefinition == plugin);
            if (vm == null)
            {
                vm = new PluginDefinitionViewModel(plugin);
                InvokeUI(() => this.Plugins.AddAndSort(vm));
            }

        }
    }
}
