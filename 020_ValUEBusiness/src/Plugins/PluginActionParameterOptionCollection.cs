/*
 * Read-only wrapper over a copied list of a parameter's options, rebuilt by PluginActionParameter
 * whenever its options refresh. Options can be looked up by index or name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business.Plugins
{
  public class PluginActionParameterOptionCollection : IEnumerable<PluginActionParameterOption>
  {
    private List<PluginActionParameterOption> _items;

    public PluginActionParameterOptionCollection() : this(null) { }
    public PluginActionParameterOptionCollection(IEnumerable<PluginActionParameterOption> items) => _items = items?.ToList() ?? new List<PluginActionParameterOption>();

    public PluginActionParameterOption this[int index] => _items[index];
    /// <summary>
    /// Single throws if no option, or several options, carry the name.
    /// </summary>
    public PluginActionParameterOption this[string name] => _items.Single(x => x.Name == name);

    public int Count => _items.Count;

    public IEnumerator<PluginActionParameterOption> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
  }
}
