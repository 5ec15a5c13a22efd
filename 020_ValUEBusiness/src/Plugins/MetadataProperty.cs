using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Privito.Common;
using Privito.Helpers;
using Environment = System.Environment;

namespace ValUE.Business.Plugins
{
	/// <summary>
	/// Represents a name-value pair, typical for a key-value dictionary element.
	/// Can get default properties with group subproperties.
	/// </summary>
	public class MetadataProperty
	{
		public MetadataProperty(string name, string value)
		{
			Name = name;
			Value = value;

			// "[Group].Prop" splits into group "Group" and property "Prop"; any other name has no
			// group.
			var match = Regex.Match(Name, @"^(?<group>\[.*\])\.(?<name>.*)$");
			if (match.Success)
			{
				// Trim strips every leading and trailing bracket, so "[[A]]" gives the group "A".
				GroupName = match.Groups["group"].Value.Trim("[]".ToCharArray());
				PropertyName = match.Groups["name"].Value;
			}
			else
			{
				GroupName = null;
				PropertyName = Name;
			}
		}

		public string Name { get; }

		public string Value { get; }

		public string GroupName { get; }

		public string PropertyName { get; }

		public override string ToString()
		{
			if (GroupName == null)
			{
				return Name + "=" + Value;
			}
			else
			{
				return "[" + GroupName + "]." + PropertyName + "=" + Value;
			}
		}
	}

	/// <summary>
	/// Used to hold plugin meta data.
	/// </summary>
	public class MetadataPropertyCollection : IEnumerable<MetadataProperty>
	{
		/// <summary>
		/// Keys are case-sensitive, so names that differ only in case stay separate entries.
		/// </summary>
		private SortedDictionary<string, MetadataProperty> _items = new SortedDictionary<string, MetadataProperty>();

		public string this[string name] => Get(name);

		/// <summary>
		/// Gets the metadata value with the specified name.
		/// </summary>
		/// <exception cref="KeyNotFoundException">Metadata property does not exist.</exception>
		public string Get(string name) => _items[name].Value;

		/// <summary>
		/// Gets the property's value or null if the member does not exist.
		/// </summary>
		public string GetOrNull(string name) => GetOrDefault(name, null);

		/// <summary>
		/// Gets the property's value or an empty string if the member does not exist.
		/// </summary>
		public string GetOrEmpty(string name) => GetOrDefault(name, string.Empty);

		/// <summary>
		/// Gets the property's value or <paramref name="default"/>
		/// if the property does not exist or cannot be converted.
		/// </summary>
		public string GetOrDefault(string name, string @default) => GetOrDefault<string>(name, @default);

		/// <summary>
		/// Gets the property's value or the default value of T
		/// if the property does not exist or cannot be converted.
		/// </summary>
		public T GetOrDefault<T>(string name) => GetOrDefault<T>(name, default(T));

		/// <summary>
		/// Gets the property's value or <paramref name="default"/>
		/// if the property does not exist or cannot be converted.
		/// </summary>
		public T GetOrDefault<T>(string name, T @default)
		{
			if (!_items.TryGetValue(name, out var property) ||
				!Converter.TryConvert<T>(property.Value, out var result))
			{
				return @default;
			}

			return result;
		}

		public void Clear() => _items.Clear();

		public void Add(string name, string value)
		{
			var prop = new MetadataProperty(name, value);
			// Adding an existing name replaces its value, which lets later sources override
			// earlier ones.
			if (_items.ContainsKey(name))
			{
				_items[name] = prop;
			}
			else
			{
				_items.Add(name, prop);
			}
		}

		/// <summary>
		/// Gets the attribute properties from a member.
		/// </summary>
		public void AddFromAttributes(ICustomAttributeProvider member)
		{
			foreach (var attr in member.GetCustomAttributes(false).OfType<MetadataAttribute>())
			{
				// Attributes with a blank name are skipped.
				if (!string.IsNullOrWhiteSpace(attr.Name))
				{
					Add(attr.Name, attr.Value);
				}
			}
		}

		public override string ToString() => ToString(Environment.NewLine);

		public string ToString(string separator) => string.Join(separator, this.OrderBy(x => x.Name));

		public IEnumerator<MetadataProperty> GetEnumerator() => _items.Values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _items.Values.GetEnumerator();
	}
}
