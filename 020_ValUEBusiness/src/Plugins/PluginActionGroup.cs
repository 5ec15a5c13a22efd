/*
 * Binds a group definition to its plugin and exposes the plugin's actions whose configured group
 * equals the definition's name.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Plugins
{
  public class PluginActionGroup
  {
    //
    // Initialization
    //

    public PluginActionGroup(Plugin plugin, PluginActionGroupDefinition definition)
    {
      Plugin = plugin;
      Definition = definition;
    }

    //
    // Plugin Action Group
    //

    public Plugin Plugin { get; }
    public PluginActionGroupDefinition Definition { get; }

    //
    // Actions
    //

    public string Name => Definition.Name;

    /// <summary>
    /// Evaluated on each read, so it reflects the plugin's current action list.
    /// </summary>
    public IEnumerable<PluginAction> Actions => Plugin.Actions.Where(x => x.Config.Group == Name);
  }
}
