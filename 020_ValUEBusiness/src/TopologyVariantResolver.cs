/*
 * Classifies a list of units into a topology variant by the number of units and the chip count of
 * each unit, with unit types and chip sides deciding some cases. The checks run in a fixed order
 * and the first one that matches wins, so moving a block can change the result. An empty list, or
 * any shape that no check matches, gives Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Business
{
    public static class TopologyVariantResolver
    {
        public static TopologyVariant Resolve(List<Unit> units)
        {
            // single unit, single chip
            if (units.Count() == 1 && units[0].Chips.Count() == 1)
            {
                return TopologyVariant.A;
            }
            // two units (Front+Back or Master+Slave), single chip in each
            if (units.Count() == 2 && units[0].Chips.Count() == 1 && units[1].Chips.Count() == 1)
            {
                // Two single-chip units whose types are not all Front/Back and include no Daisy
                // fall through every later check and end as Unknown.
                if (units.All(x => x.Type == UnitType.Front || x.Type == UnitType.Back))
                {
                    return TopologyVariant.A1;
                }
            }
            if (units.Count() == 2 && units[0].Chips.Count() == 1 && units[1].Chips.Count() == 1)
            {
                if (units.Any(x => x.Type == UnitType.Daisy))
                {
                    return TopologyVariant.A3;
                }
            }
            // single unit, two chips
            if (units.Count() == 1 && units[0].Chips.Count() == 2)
            {
                return TopologyVariant.B;
            }
            // two units on one card with two chips per unit
            if (units.Count() == 2 && units[0].Chips.Count() == 2 && units[1].Chips.Count() == 2)
            {
                // One-and-two chip pairs in either order also give C, e.g. chips [1,2] or [2,1].
                return TopologyVariant.C;
            }
            // two units on the card with two and one chips
            if (units.Count() == 2 && units[0].Chips.Count() == 1 && units[1].Chips.Count() == 2)
            {
                return TopologyVariant.C;
            }
            if (units.Count() == 2 && units[0].Chips.Count() == 2 && units[1].Chips.Count() == 1)
            {
                return TopologyVariant.C;
            }
            // daisy units
            if (units.Count() > 2)
            {
                // Ends with one chip and every inner unit with two, e.g. chips [1,2,2,1]:
                // Skip(1).Take(2) gives [2,2], so D.
                if (units[0].Chips.Count() == 1 && units[units.Count() - 1].Chips.Count() == 1)
                {
                    var u = units.Skip(1).Take(units.Count() - 2);
                    if (u.All(x => x.Chips.Count() == 2)) return TopologyVariant.D;
                }
            }
            // daisy units
            if (units.Count() > 2)
            {
                // Only the first and inner units are checked here, so chips [1,2,2,2] also give D.
                if (units[0].Chips.Count() == 1)
                {
                    var u = units.Skip(1).Take(units.Count() - 2);
                    if (u.All(x => x.Chips.Count() == 2)) return TopologyVariant.D;
                }
            }
            // daisy units
            if (units.Count() > 2)
            {
                var u = units;
                // Every unit must hold exactly two chips, one Master side and one Slave side.
                if (u.All(x => x.Chips.Count() == 2 && x.Chips.Any(chip => chip.Side == ChipSide.Master) && x.Chips.Any(chip => chip.Side == ChipSide.Slave))) return TopologyVariant.D;
            }
            // daisy units
            if (units.Count() > 2)
            {
                var u = units;
                if (u.All(x => x.Chips.Count() == 1 && x.Type == UnitType.Front)) return TopologyVariant.D;
            }
            // "new" topology without information in ValUE populate cards
            return TopologyVariant.Unknown;
        }
    }
}
