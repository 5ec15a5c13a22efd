/*
 * Holds a list of chip connections and finds chips with JSONPath filter expressions. Each lookup
 * serializes every chip into one JSON object with a Chips array, runs the filter against it, and
 * maps each matched Private.Guid back to its chip instance by comparing strings. Aliases map short
 * names to filter expressions. The constructors and Sync add an alias for each chip address and
 * one for "Local", and an existing alias is never replaced. The indexer and the First and Single
 * variants differ only in whether several matches throw and whether no match throws or returns
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IChip = Privito.Discovering.IChipConnection;

namespace Privito.Helpers {
  public class ChipConnectionCollection : IEnumerable<ChipConnection> {
    public ChipConnectionCollection() : this(Enumerable.Empty<ChipConnection>()) { }
    public ChipConnectionCollection(IEnumerable<ChipConnection> chips) {
      // A null sequence gives an empty list, and ToList copies the input, so later changes to the
      // caller's sequence don't reach this collection.
      _chips = chips?.ToList() ?? new List<ChipConnection>();
      AddDefaultAliases();
    }

    private List<ChipConnection> _chips;
    private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>();

    public ChipConnection this[int index] {
      get {
        // Only the upper bound is checked here, so an index at or past Count throws
        // ArgumentException with the index in the message.
        if(_chips.Count <= index) throw new ArgumentException(string.Format("No chip at index {0}.", index));
        return _chips[index];
      }
    }

    public ChipConnection this[string query] {
      get {
        return FindChip(query, true, true);
      }
    }

    public int Count => _chips.Count;
    public ChipConnection Local => _chips.FirstOrDefault(x => x.IsLocal);

    public void AddAlias(string alias, string query) {
      // The first registration wins and later calls with the same key are ignored, so address
      // aliases added by Sync never overwrite an alias set earlier.
      if(!_aliases.ContainsKey(alias)) _aliases.Add(alias, query);
    }

    public ChipConnection First(string query) {
      return FindChip(query, false, true);
    }
    public ChipConnection FirstOrNull(string query) {
      return FindChip(query, false, false);
    }
    public ChipConnection Single(string query) {
      return FindChip(query, true, true);
    }
    public ChipConnection SingleOrNull(string query) {
      return FindChip(query, true, false);
    }

    private ChipConnection FindChip(string query, bool single, bool required) {
      // Alias substitution happens once: "Local" becomes "@.IsLocal == true", but an alias whose
      // target is another alias name is not resolved again.
      if(_aliases.ContainsKey(query)) query = _aliases[query];

      ChipConnectionCollection result = FindChips(query);
      if(!result.Any()) {
        if(required) throw new ArgumentException("No chip found for query \"" + query + "\".");
        return null;
      }
      if(result.Count() > 1 && single) throw new ArgumentException("More than one chip found for query \"" + query + "\".");

      return result.First();
    }
    public ChipConnectionCollection FindChips(string query) {
      if(_chips.Count == 0) return new ChipConnectionCollection();

      JObject jObj = ToJObject();
      IEnumerable<JToken> elements;
      try {
        // The query is spliced into the filter, so an address alias gives "$.Chips[?(@.Address ==
        // '<addr>')].Private.Guid"; any parse error is rethrown with the query text.
        elements = jObj.SelectTokens("$.Chips[?(" + query + ")].Private.Guid");
      } catch(Exception ex) {
        throw new Exception("Invalid query \"" + query + "\".", ex);
      }
      List<ChipConnection> results = new List<ChipConnection>();
      foreach(JToken token in elements) {
        // Single throws unless exactly one chip's Guid string equals the token's text.
        ChipConnection c = _chips.Single(x => x.Guid.ToString() == token.ToString());
        results.Add(c);
      }
      // The result is a new collection, so it builds its own default aliases from its own chips.
      return new ChipConnectionCollection(results);
    }

    private JObject ToJObject() {
      return JObject.FromObject(new { Chips = _chips.Select(x => x.ToJObject()) });
    }
    public string ToJsonString() {
      return ToJObject().ToString();
    }

    private void AddDefaultAliases() {
      foreach(ChipConnection c in _chips) {
        string addr = c.Address.ToString();
        // The key is the address text itself, which lets this[addr] work without writing a filter.
        AddAlias(addr, "@.Address == '" + addr + "'");
      }
      AddAlias("Local", "@.IsLocal == true");
    }
    /// <summary>
    /// Rebuilds the list in owner order. Chips whose owner is already known keep their instance,
    /// and chips whose owner is gone are dropped. Address aliases are added for new chips.
    /// </summary>
    public void Sync(PortConnection port, IEnumerable<IChip> owners) {
      List<ChipConnection> newChips = new List<ChipConnection>();
      foreach(IChip owner in owners) {
        // SingleOrDefault throws if two current chips share the same owner; a chip that is reused
        // keeps its state.
        ChipConnection chip = _chips.SingleOrDefault(x => x.Owner == owner);
        if(chip == null) chip = new ChipConnection(port, owner);

        newChips.Add(chip);
      }
      _chips = newChips;
      // Aliases are only added here, so aliases for chips that were dropped stay in the
      // dictionary.
      AddDefaultAliases();
    }

    IEnumerator<ChipConnection> IEnumerable<ChipConnection>.GetEnumerator() { return _chips.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return _chips.GetEnumerator(); }
  }
}
