/*
 * Integer leaf whose value must be one of the enumeration's values; text input and output use
 * element names, which the enumeration definition maps to and from numbers. Range validation from
 * the integer base runs before the membership check.
 */
using System;
using System.Linq;
using Privito.Leaves;
using Privito.Common;
using Privito.Regs;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Leaf presenting unsigned integer value from enumeration
    /// </summary>
    public class EnumLeaf : IntegerLeaf
    {
        #region Constructor

        public EnumLeaf(LeafDefinition definition) : base(definition) { }

        #endregion

        #region Overrides

        protected override LeafType Type { get { return LeafType.Enum; } }

        public EnumDefinition Elements { get { return Definition.Data.EnumElements; } }

        public override string FormatValue() // value from elements names
        {
            // The value is cut to 32 bits before its name is looked up.
            return Elements.GetName((UInt32)ValueUInt64);
        }

        public override UptLeaf SetValue(string value) // value name from elements
        {
            // Assigns through the numeric property, so the name is turned into its number first.
            ValueUInt64 = Elements.GetValue(value);
            return this;
        }

        // validate value belongs to elements values
        protected override void ValidateValueUInt64(UInt64 value)
        {
            base.ValidateValueUInt64(value);
            // The error text lists every allowed value, e.g. "[0, 1, 4]".
            if (!Elements.ContainsValue((UInt32)value))
                throw new ArgumentException(string.Format("Value from enumeration [{0}] expected. Actual: {1}",
                    string.Join(", ", Definition.Data.EnumElements.Select(x => x.Value)), value), "value");
        }

        #endregion
    }
}
