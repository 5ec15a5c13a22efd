using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Privito.Helpers;

/// <summary>Represents a collection of port connection ojbects.</summary>
public class PortConnectionCollection : IEnumerable<PortConnection>
{
  /// <summary>
  /// Holds its own list. The constructor copies its input and Sync replaces the list as a whole, so
  /// changes to the caller's sequence do not show up here.
  /// </summary>
  private List<PortConnection> _ports;

  /// <summary>Initializes a new instance of the <see cref="PortConnectionCollection" /> class.</summary>
  public PortConnectionCollection() : this(Enumerable.Empty<PortConnection>())
  {
  }

  /// <summary>Initializes a new instance of the <see cref="PortConnectionCollection" /> class that contains specified collection of port connections.</summary>
  /// <param name="ports">The collection of port connections to copy into collection.</param>
  public PortConnectionCollection(IEnumerable<PortConnection> ports)
  {
    // A null source gives an empty collection rather than an exception.
    _ports = ports?.ToList() ?? new List<PortConnection>();
  }

  /// <summary>[Get] Gets the port connection with the specified index.</summary>
  ///
  /// <param name="index">The zero-based index of the port connection to get.</param>
  public PortConnection this[int index]
  {
    get
    {
      // Only an index past the end gets this message. A negative index reaches the list and throws
      // its own ArgumentOutOfRangeException.
      if (_ports.Count <= index)
        throw new ArgumentException($"No port at index {index}.");

      return _ports[index];
    }
  }

  /// <summary>[Get] Gets the <b>single</b> port connection that satisfies the specified query.</summary>
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnection this[string query] => this.FindPort(query, single: true, required: true);

  /// <summary>Gets the number of port connections contained in the <see cref="PortConnectionCollection" />.</summary>
  public int Count => _ports.Count;

  /// <summary>Gets the <b>first</b> port connection that satisfies the specified query.</summary>
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  /// <exception cref="ArgumentException">No port connection satisfies specified query.</exception>
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnection First(string query) => this.FindPort(query, single: false, required: true);

  /// <summary>Gets the <b>first</b> port connection that satisfies the specified query, or <c>null</c> if no such port connection exists.</summary>
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnection FirstOrNull(string query) => this.FindPort(query, single: false, required: false);

  /// <summary>Gets the <b>single</b> port connection that satisfies the specified query.</summary>
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  /// <exception cref="ArgumentNullException"><paramref name="query" /> is <c>null</c>.</exception>
  /// <exception cref="ArgumentException">No port connection satisfies specified query or several port connections received.</exception>
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnection Single(string query) => this.FindPort(query, single: true, required: true);

  /// <summary>Gets the <b>single</b> port connection that satisfies the specified query, or <c>null</c> if no such port connection exists.</summary>
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnection SingleOrNull(string query) => this.FindPort(query, single: true, required: false);

  /// <summary>
  /// The query is a JSONPath filter run over a JSON snapshot of the ports. Matches are mapped back
  /// to PortConnection objects by Name, so port names are expected to be unique. With single set,
  /// more than one match throws. With required set, no match throws; otherwise no match returns
  /// null.
  /// </summary>
  private PortConnection FindPort(string query, bool single, bool required)
  {
    var source = this.ToJObject();
    IEnumerable<JToken> tokens;
    // The caller's filter is spliced into a fixed path. For example "$.Protocol=='VCP'" becomes
    // "$.Ports[?($.Protocol=='VCP')].Name", so each match yields a port name. Parse errors are
    // rewrapped with the query text.
    try { tokens = source.SelectTokens($"$.Ports{"[?(" + query + ")]"}.Name"); }
    catch (Exception x) { throw new Exception($"Invalid query \"{query}\".", x); }

    if (!tokens.Any())
    {
      if (required)
        throw new ArgumentException($"No port found for query \"{query}\".");

      return null;
    }

    // SelectTokens is lazy, so Any, Count and First each run the filter again over the same
    // snapshot.
    if (tokens.Count() > 1 & single)
      throw new ArgumentException($"More than one port found for query \"{query}\".");

    var name = tokens.First().ToString();
    // SingleOrDefault throws if two ports share the matched name. If no port has that name, the
    // result is null, which throws only when required.
    var port = _ports.SingleOrDefault(x => x.Name == name);
    if (port == null & required) throw new ArgumentException($"No port found for query \"{query}\".");

    return port;
  }

  /// <summary>Retrieves an array of the port connections that satisfy the specified query.</summary>
  ///
  /// <remarks>
  /// The query uses <a href="https://stackabuse.com/guide-to-jsonpath">JSONPath syntax</a>, typical filter expression would be like:
  /// <list type="table">
  ///   <item>
  ///     <term><c>$.Protocol=='VCP'</c></term>
  ///     <description>selects the port connection with "VCP" protocol.</description>
  ///   </item>
  ///   <item>
  ///     <term><c>$.Name=='COM1'</c></term>
  ///     <description>selects the port connection with "COM1" name.</description>
  ///   </item>
  /// </list>
  /// </remarks>
  ///
  /// <param name="query">The query in JSONPath notation.</param>
  public PortConnectionCollection FindPorts(string query)
  {
    // An empty collection returns at once, so a malformed query is not reported here.
    if (_ports.Count == 0)
      return new PortConnectionCollection();

    var source = this.ToJObject();
    IEnumerable<JToken> tokens;
    try { tokens = source.SelectTokens($"$.Ports{"[?(" + query + ")]"}.Name"); }
    catch (Exception x) { throw new Exception($"Invalid query \"{query}\".", x); }

    var ports = new List<PortConnection>();
    foreach (var token in tokens)
    {
      // Single throws when no port or more than one port has the matched name, so each returned
      // port stands for exactly one match.
      var port = _ports.Single(x => x.Name.ToString() == token.ToString());
      ports.Add(port);
    }


    return new PortConnectionCollection(ports);
  }

  /// <summary>
  /// A new snapshot is built on every call, so queries always see the current list. Each port
  /// supplies its own JSON shape through its ToJObject.
  /// </summary>
  private JObject ToJObject()
  {
    var dto = new { Ports = _ports.Select(x => (object)x.ToJObject()) };
    return JObject.FromObject(dto);
  }

  /// <summary>Converts collection of port connections to JSON string.</summary>
  public string ToJsonString() => ToJObject().ToString();

  /// <summary>Synchronizes the content of collection with specified ports.</summary>
  public void Sync(IEnumerable<PortConnection> ports) => _ports = ports.ToList();

  IEnumerator<PortConnection> IEnumerable<PortConnection>.GetEnumerator() => _ports.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => _ports.GetEnumerator();
}
