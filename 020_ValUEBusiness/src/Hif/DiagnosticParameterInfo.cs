/*
 * Gives each diagnostic finding type a display text and a criticality, and pairs a finding with a
 * float value whose display name comes from that text.
 */
using System;
using System.Runtime.Serialization.Json;

namespace ValUE.Business.Hif
{
    public static class FindingTypeExtension
    {
        /// <summary>
        /// Maps each of the six known finding types to fixed text; any other value, such as an
        /// undefined integer cast to FindingType, throws.
        /// </summary>
        public static string StringValue(this FindingType type)
        {
            switch (type)
            {
                case FindingType.LowImpedance:
                    return "Low Impedance";
                case FindingType.HighImpedance:
                    return "High Impedance";
                case FindingType.SingleWireShort:
                    return "Single Wire Short to GND or PWR";
                case FindingType.SingleWireOpen:
                    return "Single Wire Open";
                case FindingType.DifferentialPairShort:
                    return "Differential Pair Short";
                case FindingType.DifferentialPairOpen:
                    return "Differential Pair Open";
                default:
                    throw new Exception("Unsupported FindingType");
            }
        }

        /// <summary>
        /// Impedance findings are non-critical and every short or open finding is critical; unknown
        /// values throw, as in StringValue.
        /// </summary>
        public static bool IsCritical(this FindingType type)
        {
            switch (type)
            {
                case FindingType.LowImpedance:
                case FindingType.HighImpedance:
                    return false;

                case FindingType.SingleWireShort:
                case FindingType.SingleWireOpen:
                case FindingType.DifferentialPairShort:
                case FindingType.DifferentialPairOpen:
                    return true;

                default:
                    throw new Exception("Unsupported FindingType");
            }
        }
    }

    /// <summary>
    /// Immutable after construction: both properties have private setters and only the constructor
    /// assigns them.
    /// </summary>
    public class DiagnosticParameterInfo
    {
        public DiagnosticParameterInfo(FindingType type, float value)
        {
            Type = type;
            Value = value;
        }

        public FindingType Type { get; private set; }
        public float Value { get; private set; }

        /// <summary>
        /// Computed on each access, so a type outside the six known values throws here rather than
        /// at construction.
        /// </summary>
        public String DisplayName => Type.StringValue();
    }
}
