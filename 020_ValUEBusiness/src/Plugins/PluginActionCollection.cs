/*
 * Wraps a list of plugin actions as a read-only sequence with lookup by position or name and a
 * count. A null source gives an empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Plugins
{
  public class PluginActionCollection : IEnumerable<PluginAction>
  {
    private List<PluginAction> _items;

    public PluginActionCollection() : this(null) { }
    public PluginActionCollection(IEnumerable<PluginAction> items) => _items = items?.ToList() ?? new List<PluginAction>();

    public PluginAction this[int index] => _items[index];
    /// <summary>
    /// Single throws when no action, or more than one action, has this name.
    /// </summary>
    public PluginAction this[string name] => _items.Single(x => x.Name == name);

    public int Count => _items.Count;

    public IEnumerator<PluginAction> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
  }
}
