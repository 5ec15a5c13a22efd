/*
 * Holds the settings of one leaf: address, naming, type, sizes, defaults, limits, parameters,
 * permissions and field layout. All properties are settable, so instances are mutable. Copy makes
 * a shallow clone. Equality and hashing compare the values of these properties rather than
 * references, so two separately built instances with the same settings count as equal. WithBU
 * changes the instance in place and returns it for chaining.
 */
using Privito.Common;
using System;
using System.Linq;

namespace Privito.Leaves {
    public class LeafData {
        // address
        public LeafAddress Address { get; set; }
        public string Branch { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string FieldsXml { get; set; } = string.Empty;

        public LeafType Type { get; set; }

        public ushort Size { get; set; }
        public ushort? GetSize { get; set; }

        public string DefValue { get; set; }
        public ulong? Min { get; set; }
        public ulong? Max { get; set; }
        public bool ForceFullSize { get; set; }
        public EnumDefinition EnumElements { get; set; }

        /// <summary>
        /// HasFields depends on the parsed Fields object, not on FieldsXml; a non-empty FieldsXml
        /// with Fields still null reports false.
        /// </summary>
        public bool HasFields => Fields != null;
        public IFieldsDefinition Fields { get; set; }

        public byte? Index { get; set; }
        public bool AllowMultiple { get; set; }

        public byte? ParameterSize { get; set; }
        /// <summary>
        /// A parameter exists exactly when ParameterSize has a value; ParameterDefValue and
        /// ParameterIndexSize are not consulted.
        /// </summary>
        public bool HasParameter => ParameterSize != null;

        public string ParameterDefValue { get; set; }

        public byte? ParameterIndexSize { get; set; }

        public bool BU { get; set; }
        public LeafPermission LocalPermission { get; set; }
        public LeafPermission RemotePermission { get; set; }
        public LeafRole Role { get; set; }
        public string Info { get; set; } = string.Empty;

        /// <summary>
        /// Creates a copy of LeafData
        /// </summary>
        /// <returns></returns>
        public LeafData Copy() {
            // MemberwiseClone already copies every field, including value types and nullables;
            // reference members such as EnumElements and Fields stay shared, so mutating one of
            // them is visible through both the original and the copy.
            var clone = (LeafData)MemberwiseClone();

            //non value types
            clone.Branch = Branch;
            clone.Category = Category;
            clone.Name = Name;
            clone.DefValue = DefValue;
            clone.EnumElements = EnumElements; /* because it is otherwise messed up between build variants of leaves for multiple chips */
            clone.FieldsXml = FieldsXml; /* because it is otherwise messed up between build variants of leaves for multiple chips */
            clone.ParameterSize = ParameterSize;
            clone.ParameterDefValue = ParameterDefValue;
            clone.ParameterIndexSize = ParameterIndexSize;

            clone.GetSize = GetSize;
            clone.Info = Info;
            clone.FieldsXml = FieldsXml; /* because it is otherwise messed up between build variants of leaves for multiple chips */
            clone.EnumElements = EnumElements; /* because it is otherwise messed up between build variants of leaves for multiple chips */
            clone.Fields = Fields;

            return clone;
        }

        /// <summary>
        /// null equals only null; otherwise the left operand's Equals decides, and it returns false
        /// for a null right side.
        /// </summary>
        public static bool operator ==(LeafData obj1, LeafData obj2) {
            return obj1 is null ? obj2 is null : obj1.Equals(obj2);
        }
        public static bool operator !=(LeafData obj1, LeafData obj2) {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Compares every property in turn and returns false on the first difference. The parsed
        /// Fields object is not compared, only its FieldsXml text.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is LeafData comparator)) {
                return false;
            }
            // The same instance is equal to itself without comparing properties; this check comes
            // after the type test, so a non-LeafData object never reaches it.
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (Address != comparator.Address) {
                return false;
            }
            if (Branch != comparator.Branch) {
                return false;
            }
            if (Category != comparator.Category) {
                return false;
            }
            if (Name != comparator.Name) {
                return false;
            }
            if (Type != comparator.Type) {
                return false;
            }
            if (Size != comparator.Size) {
                return false;
            }
            if (GetSize != comparator.GetSize) {
                return false;
            }
            if (DefValue != comparator.DefValue) {
                return false;
            }
            if (Min != comparator.Min) {
                return false;
            }
            if (Max != comparator.Max) {
                return false;
            }
            if (ForceFullSize != comparator.ForceFullSize) {
                return false;
            }
            // Enum definitions are compared by their ToString text, so two distinct EnumDefinition
            // objects with the same text count as equal, and null only matches null.
            if (EnumElements?.ToString() != comparator.EnumElements?.ToString()) {
                return false;
            }
            if (Index != comparator.Index) {
                return false;
            }
            if (AllowMultiple != comparator.AllowMultiple) {
                return false;
            }
            if (FieldsXml != comparator.FieldsXml) {
                return false;
            }

            if (ParameterSize != comparator.ParameterSize) {
                return false;
            }
            if (ParameterDefValue != comparator.ParameterDefValue) {
                return false;
            }

            if (ParameterIndexSize != comparator.ParameterIndexSize) {
                return false;
            }

            if (BU != comparator.BU) {
                return false;
            }
            if (LocalPermission != comparator.LocalPermission) {
                return false;
            }
            if (RemotePermission != comparator.RemotePermission) {
                return false;
            }
            if (Role != comparator.Role) {
                return false;
            }
            if (Info != comparator.Info) {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Hashes the same members Equals compares, including the enum text, so equal instances get
        /// equal hashes. Because the properties are mutable, changing one after the instance is
        /// stored in a hash-based collection changes its hash.
        /// </summary>
        public override int GetHashCode() {
            return (new {
                Address, Branch, Category, Name, Type, Size, GetSize, DefValue, Min, Max, ForceFullSize, 
                EnumText = EnumElements?.ToString(), Index, AllowMultiple, FieldsXml, ParameterSize, 
                ParameterDefValue, ParameterIndexSize, BU, LocalPermission, RemotePermission, Role, Info
            }).GetHashCode();
        }

        /// <summary>
        /// Sets BU on this instance and returns the same object, not a copy.
        /// </summary>
        public LeafData WithBU(bool bu) {
            this.BU = bu;
            return this;
        }

    }
}
