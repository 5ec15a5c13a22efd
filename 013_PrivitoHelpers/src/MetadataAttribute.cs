/*
 * Name and value attribute that can be applied to any target, more than once on the same target.
 */
using System;

namespace Privito.Helpers {
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public class MetadataAttribute : Attribute {
    public string Name { get; }
    public string Value { get; }

    public MetadataAttribute(string name, string value) {
      Name = name;
      Value = value;
    }
  }
}
