/*
 * Holds a named numeric counter under a category and sub-category, and parses a run of counters
 * from a buffer of 4-byte values.
 */
namespace Privito.Discovering;

using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;

public class CounterInfo {

  public CounterCategory Category { get; }
  public string SubCategory { get; }
  public string Name { get; }
  public double Value { get; }

  public CounterInfo(CounterCategory category, string subCategory, string name, double value) {
    Category = category;
    SubCategory = subCategory;
    Name = name;
    Value = value;
  }

  /// <summary>
  /// Example: sub-category "Rx" and name "Errors" give "&lt;Category&gt;.Rx.Errors".
  /// </summary>
  public string Id => $"{Category}.{SubCategory}.{Name}";

  /// <summary>
  /// Offset and count are in counters, not bytes. Example: offset 2 and count 3 read bytes 8 to 19
  /// as counters named name(0), name(1) and name(2). Parsing is lazy, so nothing is read until the
  /// result is enumerated.
  /// </summary>
  public static IEnumerable<CounterInfo> Parse(byte[] data, int offset, int count, CounterCategory category, string subCategory, Func<byte, string> name) {
    var countersData = data.Skip(offset * 4).Take(count * 4);
    for (byte i = 0; i < count; i++) {
      var value = ByteConverter.ToUInt32(countersData.Skip(i * 4).Take(4).ToArray());
      yield return new CounterInfo(category, subCategory, name(i), value);
    }
  }

}
