/*
 * Wraps a plugin definition for display. It exposes the plugin's paths, load error, metadata,
 * warnings and action view models. Init rebuilds the actions and announces the derived properties.
 * It runs at construction and again on every PluginDefinitionLoadedEvent for this definition, so
 * after Reload calls Load, the view catches up once that event is published. Instances sort by
 * local path.
 */
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using System.IO;
using Privito.Common.PubSubEvents;
using ValUE.Business.Plugins;
using Tools.Mvvm;
using Privito.Common;
using Privito.Common.Notifying;

namespace ValUE.ViewModels
{
    public class PluginDefinitionViewModel : ViewModelBaseExtended, IComparable<PluginDefinitionViewModel>
    {
        public PluginDefinition PluginDefinition { get; }

        public PluginDefinitionViewModel(PluginDefinition definition)
        {
            PluginDefinition = definition;
            Init();
            // The filter compares definitions, so load events for other plugins leave this view
            // model untouched.
            EventAggregator.Subscribe<PluginDefinitionLoadedEvent>(e => e.PluginDefinition == PluginDefinition, e => Init());
        }

        public IEnumerable<PluginActionDefinitionViewModel> Actions { get; private set; }


        public string Title { get { return PluginDefinition.Title; } }

        public string Path { get { return PluginDefinition.Path; } }

        public string LocalPath { get { return PluginDefinition.LocalPath; } }

        public Exception LoadError { get { return PluginDefinition.LoadError; } }

        public bool HasError { get { return PluginDefinition.LoadError != null; } }

        public string Metadata { get { return PluginDefinition.Metadata.ToString(); } }

        public string Warnings
        {
            get
            {
                if (!PluginDefinition.Warnings.Any()) return null;
                return string.Join(System.Environment.NewLine, PluginDefinition.Warnings);
            }
        }

        public bool MarkWarned
        {
            get
            {
                if (PluginDefinition.Warnings.Any()) return true;
                // The plugin counts as warned if it has its own warnings or if any of its actions
                // is warned.
                return Actions.Any(x => x.MarkWarned);
            }
        }


        public ICommand ShowInFolderCommand
        {
            get { return new RelayCommand(ShowInFolderMethod); }
        }

        void ShowInFolderMethod()
        {
            try
            {
                // Opens the folder that contains Path, not the file itself. For example, a path
                // ending in "plugins\x.dll" opens the "plugins" folder. Any exception is shown as
                // an error alert instead of being thrown on.
                var i = new ProcessStartInfo(System.IO.Path.GetDirectoryName(Path));
                i.UseShellExecute = true;
                Process.Start(i);
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
            }
        }
        
        public ICommand ReloadCommand
        {
            get { return new RelayCommand(Reload); }
        }
        public void Reload()
        {
            PluginDefinition.Load();
        }

        void Init()
        {
            // Actions is replaced before the notifications are queued, so bound views read the new
            // list.
            Actions = PluginDefinition.Actions.Select(x => new PluginActionDefinitionViewModel(x)).ToArray();
            // The notifications are raised through GuiFramework.InvokeUI as a single batch.
            GuiFramework.InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(LoadError));
                RaisePropertyChanged(nameof(HasError));
                RaisePropertyChanged(nameof(Metadata));
                RaisePropertyChanged(nameof(Warnings));
                RaisePropertyChanged(nameof(MarkWarned));
                RaisePropertyChanged(nameof(Actions));
            });
        }

        public int CompareTo(PluginDefinitionViewModel other)
        {
            // Orders by LocalPath using string.CompareTo, which compares with the current culture.
            return LocalPath.CompareTo(other.LocalPath);
        }
    }

   
}
