/*
 * Presents one plugin action parameter definition for display: its name, type, title, metadata and
 * warnings.
 */
using System;
using System.Linq;
using ValUE.Business.Plugins;
using Tools.Common;

namespace ValUE.ViewModels
{
    public class PluginActionParameterDefinitionViewModel : ViewModelBaseExtended
    {
        public PluginActionParameterDefinition Parameter { get; }

        public PluginActionParameterDefinitionViewModel(PluginActionParameterDefinition parameter)
        {
            Parameter = parameter;
        }

        public string Name { get { return Parameter.Name; } }

        public Type Type { get { return Parameter.Type; } }

        public string Title { get { return Parameter.Title; } }

        /// <summary>
        /// Uses the type's short name. For example, a String parameter named path gives "String
        /// path".
        /// </summary>
        public string TypePlusName { get { return Type.Name + " " + Parameter.Name; } }

        public string Metadata { get { return Parameter.Metadata.ToString(); } }

        public string Warnings
        {
            get
            {
                // Returns null when there are no warnings. Otherwise the warnings are joined one
                // per line.
                if (!Parameter.Config.Warnings.Any()) return null;
                return string.Join(System.Environment.NewLine, Parameter.Config.Warnings);
            }
        }

        public bool MarkWarned
        {
            // Only the parameter's own warnings count here. The action view model combines these
            // flags with its own.
            get { return Parameter.Config.Warnings.Any(); }
        }
    }
}
