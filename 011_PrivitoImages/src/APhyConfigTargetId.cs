/*
 * Wraps a ushort target id and checks it against a fixed table that ties each value to a chip
 * family and port. Constructors look up the table by value, or by family and port, and throw when
 * no row matches. The implicit conversions let the struct be stored and read as a plain ushort, so
 * reading an unknown id from data throws. The static arrays list the values for each family.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;

namespace Privito.Images
{
    public struct APhyConfigTargetId
    {
        public ushort Value { get; }
        public ChipFamily Family { get; }
        public byte PortId { get; }
        
        public APhyConfigTargetId(ushort value)
        {
            if (!TryFind(value, out var mapping))
            {
                throw new Exception($"Unexpected value for {nameof(APhyConfigTargetId)}: {value}.");
            }

            Value = mapping.Value;
            Family = mapping.Family;
            PortId = mapping.PortId;
        }

        /// <summary>
        /// Uses port 0, so e.g. ChipFamily.VA7031 gives value 1.
        /// </summary>
        public APhyConfigTargetId(ChipFamily family) : this (family, 0)
        {
        }

        public APhyConfigTargetId(ChipFamily family, byte portId)
        {
            if (!TryFind(family, portId, out var mapping))
            {
                throw new Exception($"Unexpected family and portId for {nameof(APhyConfigTargetId)}: {family}, {portId}.");
            }

            Value = mapping.Value;
            Family = mapping.Family;
            PortId = mapping.PortId;
        }

        public static implicit operator ushort (APhyConfigTargetId value)
        {
            return value.Value;
        }

        public static implicit operator APhyConfigTargetId(ushort value)
        {
            return new APhyConfigTargetId(value);
        }

        static bool TryFind(ushort value, out (ushort Value, ChipFamily Family, byte PortId) mapping)
        {
            mapping = default;
            foreach (var map in _mappings)
            {
                if (map.Value == value)
                {
                    mapping = map;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Several rows share a family and port, such as Sensor port 0 at 5, 9, 13 and 17, and the
        /// first row found is returned, so Sensor port 0 always resolves to 5.
        /// </summary>
        static bool TryFind(ChipFamily family, byte portId, out (ushort Value, ChipFamily Family, byte PortId) mapping)
        {
            mapping = default;
            foreach (var map in _mappings)
            {
                if (map.Family == family && map.PortId == portId)
                {
                    mapping = map;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Built from the table on each access, in table order, so SensorTargetIds runs 5 to 20.
        /// </summary>
        public static ushort[] Va7044TargetIds => _mappings.Where(i => i.Family == ChipFamily.VA7044).Select(i => i.Value).ToArray();
        public static ushort[] Va7031TargetIds => _mappings.Where(i => i.Family == ChipFamily.VA7031).Select(i => i.Value).ToArray();
        public static ushort[] SensorTargetIds => _mappings.Where(i => i.Family == ChipFamily.Sensor).Select(i => i.Value).ToArray();

        /// <summary>
        /// Value 0 is the only VA7044 row. Values 1 to 4 are VA7031 ports 0 to 3, and each is
        /// followed by four Sensor rows for ports 0 to 3, covering 5 to 20.
        /// </summary>
        private static List<(ushort Value, ChipFamily Family, byte PortId)> _mappings = new()
        {
            (0, ChipFamily.VA7044, 0),
            (1, ChipFamily.VA7031, 0),
            (5, ChipFamily.Sensor, 0),
            (6, ChipFamily.Sensor, 1),
            (7, ChipFamily.Sensor, 2),
            (8, ChipFamily.Sensor, 3),

            (2, ChipFamily.VA7031, 1),
            (9, ChipFamily.Sensor, 0),
            (10, ChipFamily.Sensor, 1),
            (11, ChipFamily.Sensor, 2),
            (12, ChipFamily.Sensor, 3),

            (3, ChipFamily.VA7031, 2),
            (13, ChipFamily.Sensor, 0),
            (14, ChipFamily.Sensor, 1),
            (15, ChipFamily.Sensor, 2),
            (16, ChipFamily.Sensor, 3),

            (4, ChipFamily.VA7031, 3),
            (17, ChipFamily.Sensor, 0),
            (18, ChipFamily.Sensor, 1),
            (19, ChipFamily.Sensor, 2),
            (20, ChipFamily.Sensor, 3),
        };
    }
}
