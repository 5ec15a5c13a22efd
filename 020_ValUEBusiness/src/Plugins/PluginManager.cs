/*
 * Keeps one process-wide list of plugin definitions, built from the *.vcs scripts in the plugins
 * directory and its subfolders. DiscoverPlugins adds a definition for each new script and reloads
 * the existing ones, while readers get a copy of the list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privito.Common.Threading;
using ValUE.Common.Settings;

namespace ValUE.Business.Plugins
{
    public class PluginManager
    {
        private static readonly PluginManager _instance = new PluginManager();
        private List<PluginDefinition> _definitions = new List<PluginDefinition>();
        private ThreadSafeGuard _discoveringGuard = new ThreadSafeGuard();

        private PluginManager()
        {
        }

        public static PluginManager Instance => _instance;

        /// <summary>
        /// ToArray returns a copy, so callers cannot change the manager's list through it.
        /// </summary>
        public IEnumerable<PluginDefinition> PluginDefinitions => _definitions.ToArray();

        public void DiscoverPlugins()
        {
            // If a discovery is already in progress, this call returns at once without waiting for
            // it.
            if (_discoveringGuard.TryLock())
                try
                {
                    // Discovery only adds or reloads; a definition whose script has been deleted
                    // stays in the list.
                    if (Directory.Exists(ValUESettings.PluginsDirectory))
                        foreach (var script in Directory.GetFiles(ValUESettings.PluginsDirectory, "*.vcs", SearchOption.AllDirectories))
                        {
                            // Find existing definition
                            var definitions = _definitions.SingleOrDefault(x => x.Path.ToLower() == script.ToLower());
                            // The lookup above compares paths case-insensitively, and a definition
                            // is added only when none matches, so at most one can match and
                            // SingleOrDefault does not throw.
                            if (definitions == null)
                            {
                                definitions = new PluginDefinition(script);
                                _definitions.Add(definitions);
                            }
                            else
                                definitions.Load();
                        }
                }
                finally
                {
                    _discoveringGuard.Unlock();
                }
        }
    }
}
