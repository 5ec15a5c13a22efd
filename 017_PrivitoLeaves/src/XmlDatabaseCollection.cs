/*
 * Keeps at most one XmlDatabase per ChipFamily, keyed by each database's own Family. When two
 * databases share a family, the first one passed wins and each later one is only logged as a
 * warning. Looking up a family and enumerating both read the same dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Leaves
{
  public class XmlDatabaseCollection : IEnumerable<XmlDatabase>
  {
    private Dictionary<ChipFamily, XmlDatabase> _dbs = new Dictionary<ChipFamily, XmlDatabase>();

    public XmlDatabaseCollection(params XmlDatabase[] dbs)
    {
      // A null array is treated as an empty one, so the collection starts empty.
      foreach (var db in dbs ?? Enumerable.Empty<XmlDatabase>())
      {
        if(!_dbs.ContainsKey(db.Family))
        {
          _dbs.Add(db.Family, db);
        }
        else
        {
          Logs.Default.Warn($"XmlDataBase for {db.Family} already exists");
        }
      }
    }

    public XmlDatabase this[ChipFamily family]
    {
      get
      {
        // A family that was never added throws KeyNotFoundException.
        return _dbs[family];
      }
    }

    public IEnumerator<XmlDatabase> GetEnumerator()
    {
      return _dbs.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _dbs.Values.GetEnumerator();
    }
  }
}
