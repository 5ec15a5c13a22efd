/*
 * Read-only wrapper over a copied list of action groups, indexed by position or by group name. A
 * null source yields an empty collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Plugins
{
  public class PluginActionGroupCollection : IEnumerable<PluginActionGroup>
  {
    private List<PluginActionGroup> _items;

    public PluginActionGroupCollection() : this(null) { }
    public PluginActionGroupCollection(IEnumerable<PluginActionGroup> items) => _items = items?.ToList() ?? new List<PluginActionGroup>();

    public PluginActionGroup this[int index] => _items[index];
    /// <summary>
    /// Uses Single, so a missing name or a name shared by two groups throws
    /// InvalidOperationException.
    /// </summary>
    public PluginActionGroup this[string name] => _items.Single(x => x.Name == name);

    public int Count => _items.Count;

    public IEnumerator<PluginActionGroup> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
  }
}
