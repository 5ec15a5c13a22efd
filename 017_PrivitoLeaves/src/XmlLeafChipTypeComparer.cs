/*
 * Orders chip types by enum order but places NotApplicable after every other type; a single shared
 * instance is exposed through Instance.
 */
using System.Collections.Generic;
using Privito.Abstractions;

namespace Privito.Leaves
{
    public class XmlLeafChipTypeComparer : IComparer<ChipType>
    {
        public static readonly XmlLeafChipTypeComparer Instance = new XmlLeafChipTypeComparer();

        private XmlLeafChipTypeComparer()
        { }

        public int Compare(ChipType x, ChipType y)
        {
            if (x == y)
                return 0;
            // For example, NotApplicable compared with any other chip returns 1, so it sorts last.
            if (x == ChipType.NotApplicable)
                return 1;
            if (y == ChipType.NotApplicable)
                return -1;

            return x.CompareTo(y);
        }
    }
}
