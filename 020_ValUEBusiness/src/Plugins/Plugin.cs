/*
 * Wraps a plugin definition into a runnable plugin, optionally bound to a port and a chip. It
 * creates the script from the definition's compilation and builds a script execution with the
 * host, port and chip connections injected. It then turns the definition's actions and action
 * groups into live objects. Load does this rebuild: it runs once from the constructor and again
 * when a PluginDefinitionLoadedEvent for this same definition is published. Each time it cancels
 * the previous actions first and finishes by publishing PluginLoadedEvent.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using Privito.Common;
using PubSubEvents = Privito.Common.PubSubEvents;
using Tools.Scripting;
using ValUE.Common.Logging;

namespace ValUE.Business.Plugins
{
    public class Plugin
    {
        public PluginDefinition Definition { get; }
        public Script Script { get; }
        public Port Port { get; }
        public Chip Chip { get; }
        public ScriptExecution Execution { get; private set; }
        public PluginActionCollection Actions { get; private set; }
        public PluginActionGroupCollection ActionGroups { get; private set; }
        /// <summary>
        /// SingleOrDefault gives null when no action wraps the definition's init action, for
        /// example when the edition filter removed it, and throws if more than one does.
        /// </summary>
        public PluginAction InitAction => Actions.SingleOrDefault(x => x.Definition == Definition.InitAction);
        public Exception LoadError => Definition.LoadError;
        public PluginType Type => Definition.Type;
        public string Name => Definition.Name;
        public string Title => Definition.Title;
        public PluginConfig Config => Definition.Config;

        public Plugin(string path) : this(new PluginDefinition(path))
        { }

        public Plugin(string path, Port port) : this(new PluginDefinition(path), port)
        { }

        public Plugin(PluginDefinition definition) : this(definition, (Port)null, (Chip)null)
        { }

        public Plugin(PluginDefinition definition, Port port) : this(definition, port, (Chip)null)
        { }

        /// <summary>
        /// The chip must not be null, because its Port is read while the constructor chain is being
        /// set up.
        /// </summary>
        public Plugin(PluginDefinition definition, Chip chip) : this(definition, chip.Port, chip)
        { }

        protected Plugin(PluginDefinition definition, Port port, Chip chip)
        {
            Definition = definition;

            // Script stays null when the definition has no compilation; ResetExecution then leaves
            // Execution null as well.
            Script = Definition.Compilation?.CreateScript();
            if (Script != null)
            {
                ConsoleRedirect.RegisterTagAssembly(Script.Type.Assembly);
            }

            Port = port;
            Chip = chip;

            // Starts empty so that the first Load has no earlier actions to cancel.
            Actions = new PluginActionCollection();
            Load();

            // The filter limits reloads to events about this plugin's own definition; each reload
            // rebuilds the execution, actions and groups.
            PubSubEvents.EventAggregator.Subscribe<PluginDefinitionLoadedEvent>(e => e.PluginDefinition == Definition, e => { Load(); });
        }

        public void ResetExecution()
        {
            // A fresh execution receives the host connection every time, plus the port and chip
            // connections only when they were given.
            Execution = Script?.CreateExecution();
            if (Execution != null)
            {
                var properties = new ScriptPropertyCollection();
                properties.AddHost(Host.Instance.Connection);
                if (Port != null)
                    properties.AddPort(Port.Connection);
                if (Chip != null)
                    properties.AddChip(Chip.Connection);
                Execution.Inject(properties);
            }
        }

        private void Load()
        {
            // Running actions of the old set are cancelled before the execution is replaced and
            // the collections are rebuilt.
            foreach (var action in Actions)
                action.Cancel();

            ResetExecution();

            // Only actions whose config matches the current edition become PluginAction objects.
            Actions = new PluginActionCollection(Definition.Actions.Where(x => x.Config.MatchesEdition).Select(x => new PluginAction(this, x)));
            // A group is kept only if at least one surviving action names it in Config.Group, so
            // groups whose actions were all filtered out by edition disappear.
            ActionGroups = new PluginActionGroupCollection(Definition.ActionGroups.Where(x => Actions.Any(xx => xx.Config.Group == x.Name)).Select(x => new PluginActionGroup(this, x)));

            PubSubEvents.EventAggregator.Publish(new PluginLoadedEvent(this));
        }
    }
}
