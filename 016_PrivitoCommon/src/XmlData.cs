/*
 * Wraps an XElement and reads values by slash-separated child element names; a last segment of
 * "@name" addresses an attribute. Get throws KeyNotFoundException when the path is absent, and
 * GetOrDefault returns the default. Both parse the raw text with the given parser or
 * Converter.Convert<T>. Parse failures are wrapped in an InvalidOperationException naming the path
 * and value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Privito.Common
{
    public class XmlData
    {
        public XElement Xml { get; }

        public XmlData(XElement xml)
        {
            Xml = xml ?? throw new ArgumentNullException(nameof(xml));
        }

        /// <summary>
        /// Only an absent path yields the default; a present value that fails to parse, e.g. "abc"
        /// read as int, still throws.
        /// </summary>
        public T GetOrDefault<T>(string path, Func<string, T>? parser = null, T defaultValue = default!)
        {
            if (path == null)
                throw new ArgumentException("path");

            parser ??= new Func<string, T>(x => Converter.Convert<T>(x));

            string? rawValue = GetValue(path, false);
            if (rawValue == null)
                return defaultValue;
            try
            {
                return parser(rawValue);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Error parsing field \"{path}\". Value: \"{rawValue}\".", e);
            }
        }

        public T Get<T>(string path, Func<string, T>? parser = null)
        {
            if (path == null)
                throw new ArgumentException(nameof(path));

            parser ??= new Func<string, T>(x => Converter.Convert<T>(x));

            string rawValue = GetValue(path, true)!;
            try
            {
                return parser(rawValue);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Error parsing field \"{path}\". Value: \"{rawValue}\".", e);
            }
        }

        string? GetValue(string path, bool required)
        {
            // Empty segments are dropped, so "/a//b/" reads the same as "a/b". A path of only
            // slashes yields no segments, and the method returns null even when required.
            var names = path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            XElement? xElement = Xml;
            for (int i = 0; i < names.Length; i++)
            {
                // Reached when an intermediate element was missing, e.g. "a/b/@id" with no <a>
                // child fails at the second segment.
                if (xElement == null)
                {
                    if (required)
                        throw new KeyNotFoundException($"Tag \"{Xml.Name}\" does not contain path \"{path}\".");
                    else
                        return null;
                }
                var name = names[i];
                // Only the final segment may name an attribute; earlier segments are always looked
                // up as child elements.
                if (i == names.Length - 1)
                {
                    if (name.StartsWith("@"))
                    {
                        var attribute = xElement.Attribute(name.Substring(1));
                        if (attribute == null && required)
                            throw new KeyNotFoundException($"Tag \"{Xml.Name}\" does not contain path \"{path}\".");
                        if (attribute == null)
                            return null;
                        return attribute.Value;
                    }
                    else
                    {
                        var element = xElement.Element(name);
                        if (element == null && required)
                            throw new KeyNotFoundException($"Tag \"{Xml.Name}\" does not contain path \"{path}\".");
                        if (element == null)
                            return null;
                        // XElement.Value joins all descendant text, so an element with children
                        // returns their combined text.
                        return element.Value;
                    }
                }
                // Element returns only the first child with that name.
                xElement = xElement.Element(name);
            }
            return null;
        }
    }
}
