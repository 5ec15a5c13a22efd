/*
 * Read-only list of an action's parameters, copied from the given sequence and reachable by index
 * or parameter name. Null input leaves it empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Plugins
{
  public class PluginActionParameterCollection : IEnumerable<PluginActionParameter>
  {
    private List<PluginActionParameter> _items;

    public PluginActionParameterCollection() : this(null) { }
    public PluginActionParameterCollection(IEnumerable<PluginActionParameter> items) => _items = items?.ToList() ?? new List<PluginActionParameter>();

    public PluginActionParameter this[int index] => _items[index];
    /// <summary>
    /// Throws when no parameter, or more than one, has the given name.
    /// </summary>
    public PluginActionParameter this[string name] => _items.Single(x => x.Name == name);

    public int Count => _items.Count;

    public IEnumerator<PluginActionParameter> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
  }
}
