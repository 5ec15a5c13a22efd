/*
 * LINQ to XML helpers that add elements or attributes to a container; the …If variants add only
 * when the condition is true.
 */
using System.Xml.Linq;

namespace Privito.Common
{
  public static class XmlExtensions
  {
    /// <summary>
    /// Returns the container so calls can be chained. The attribute is built even when the
    /// condition is false, so its arguments are checked either way.
    /// </summary>
    public static XContainer AddAttributeIf(this XContainer container, bool condition, string name, string value)
    {
      container.AddIf(condition, new XAttribute(name, value));
      return container;
    }

    public static void AddElement(this XContainer container, string name, string value = null)
    {
        // A null value is ignored as content, giving an empty element such as <name />.
        container.Add(new XElement(name, value));
    }

    public static void AddElementIf(this XContainer container, bool condition, string name, string value)
    {
      if (condition)
        container.AddElement(name, value);
    }

    public static void AddIf(this XContainer container, bool condition, object content)
    {
      if (condition)
        container.Add(content);
    }
  }
}
