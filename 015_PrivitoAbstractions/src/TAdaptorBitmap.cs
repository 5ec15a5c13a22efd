using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Abstractions
{
    /// <summary>
    /// Which adaptor type each bit of a T-adaptor bitmap stands for: bit i is Bits[i].
    /// </summary>
    public class TAdaptorBitmapDefinition
    {
        public TAdaptorBitmapDefinition(params TAdaptorType[] bits)
        {
            Bits = bits;
        }

        public TAdaptorType[] Bits { get; }

        /// <summary>
        /// Bit n is the adaptor type of value n + 1 (Hdmi bit 0 ... LogControl bit 23); every
        /// firmware uses it.
        /// </summary>
        public static readonly TAdaptorBitmapDefinition Standard = new TAdaptorBitmapDefinition(
            Enumerable.Range(1, (int)TAdaptorType.LogControl).Select(x => (TAdaptorType)x).ToArray());

        public static readonly TAdaptorBitmapDefinition Spec1FeaturesList = Standard;

        public static TAdaptorBitmapDefinition For(IFirmware firmware) => Standard;
    }

    public class TAdaptorBitmap
    {
        readonly TAdaptorBitmapDefinition _definition;

        public TAdaptorBitmap(TAdaptorBitmapDefinition definition, uint value)
        {
            _definition = definition;
            Value = value;
        }

        public TAdaptorBitmap(IFirmware firmware, uint value) : this(TAdaptorBitmapDefinition.For(firmware), value)
        {
        }

        public TAdaptorBitmap(IFirmware firmware, TAdaptorType type) : this(firmware, new[] { type })
        {
        }

        public TAdaptorBitmap(IFirmware firmware, TAdaptorType[] types) : this(TAdaptorBitmapDefinition.For(firmware), 0u)
        {
            Value = types.Aggregate(0u, (value, type) => value | Mask(type));
        }

        public TAdaptorBitmap(uint value) : this(TAdaptorBitmapDefinition.Standard, value)
        {
        }

        public uint Value { get; }

        public bool IsEmpty => !Types.Any();

        /// <summary>
        /// The types of the set bits; bits without a type are left out.
        /// </summary>
        public IEnumerable<TAdaptorType> Types =>
            _definition.Bits.Where((type, bit) => bit < 32 && (Value & (1u << bit)) != 0).ToArray();

        public bool ContainsType(TAdaptorType type) => Types.Contains(type);

        public TAdaptorBitmap AddType(TAdaptorType type) => new TAdaptorBitmap(_definition, Value | Mask(type));

        public TAdaptorBitmap RemoveType(TAdaptorType type) => new TAdaptorBitmap(_definition, Value & ~Mask(type));

        /// <summary>
        /// A type the definition has no bit for throws.
        /// </summary>
        uint Mask(TAdaptorType type)
        {
            var bit = Array.IndexOf(_definition.Bits, type);
            if (bit < 0 || bit >= 32)
                throw new ArgumentException($"{type} has no bit in the T-adaptor bitmap.");
            return 1u << bit;
        }

        public override string ToString() => string.Join(", ", Types);
    }
}
