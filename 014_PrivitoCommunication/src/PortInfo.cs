/*
 * Pairs a port name with an optional description for listings. ToString adds the description in
 * parentheses only when it is non-empty. Equality compares both strings, so two entries with the
 * same name but different descriptions are not equal.
 */
namespace Privito.Communication
{
    /// <summary>
    /// A listed port: its name and, where the lister knows one, a description.
    /// </summary>
    public class PortInfo
    {
        public PortInfo(string name)
            : this(name, null)
        {
        }

        public PortInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public PortInfo(PortName name)
            : this(name?.ToString(), null)
        {
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public override string ToString() => string.IsNullOrEmpty(Description) ? Name : $"{Name} ({Description})";

        public override bool Equals(object obj) => obj is PortInfo other && other.Name == Name && other.Description == Description;

        /// <summary>
        /// XORs both hashes, with null counting as 0, so equal entries hash alike.
        /// </summary>
        public override int GetHashCode() => (Name?.GetHashCode() ?? 0) ^ (Description?.GetHashCode() ?? 0);

        public static bool operator ==(PortInfo left, PortInfo right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(PortInfo left, PortInfo right) => !(left == right);
    }
}
