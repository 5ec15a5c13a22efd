/*
 * Describes one plugin action for display. It covers the action's title, description, metadata and
 * warnings, wraps each parameter definition in a view model, and keeps an expansion flag for the
 * view.
 */
using System.Linq;
using System.Collections.Generic;
using ValUE.Business.Plugins;
using Tools.Common;

namespace ValUE.ViewModels
{
    public class PluginActionDefinitionViewModel : ViewModelBaseExtended
    {
        bool _isExpanded;

        public PluginActionDefinition Action { get; }

        public IEnumerable<PluginActionParameterDefinitionViewModel> Parameters { get; }

        public PluginActionDefinitionViewModel(PluginActionDefinition action)
        {
            Action = action;
            Parameters = action.Parameters.Select(x => new PluginActionParameterDefinitionViewModel(x)).ToArray();
        }

        public string Signature
        {
            get
            {
                // Parameters appear as their type's short name followed by their name. For
                // example, an action Send with parameters of types Int32 and String named count
                // and text gives "Send(Int32 count, String text)". With no parameters it gives
                // "Send()".
                return Action.Name + "(" + string.Join(", ", Parameters.Select(x => x.Type.Name + " " + x.Name)) + ")";
            }
        }

        public string Title { get { return Action.Title; } }

        public string Description { get { return Action.Config.Description; } }

        public string Metadata { get { return Action.Metadata.ToString(); } }

        public string Warnings
        {
            get
            {
                // Returns null rather than an empty string when there are no warnings. Otherwise
                // the warnings are joined one per line.
                if (!Action.Config.Warnings.Any()) return null;
                return string.Join(System.Environment.NewLine, Action.Config.Warnings);
            }
        }

        public bool MarkWarned
        {
          get
            {
                if (Action.Config.Warnings.Any()) return true;
                // The action counts as warned if it has warnings itself or if any of its
                // parameters has warnings.
                return Parameters.Any(x => x.MarkWarned);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }
    }
}
