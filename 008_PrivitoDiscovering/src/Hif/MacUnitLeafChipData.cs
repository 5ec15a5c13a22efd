/*
 * Holds one parsed chip record; the constructor starts Ports and TGroups as empty lists, so they
 * are not null unless reassigned.
 */
using System.Collections.Generic;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class MacUnitLeafChipData
    {
        public MacUnitLeafChipData()
        {
            Ports = new List<ChipPortInfo>();
            TGroups = new List<TGroupInfo>();
        }

        public ushort SubsystemId { get; set; }

        public byte ChipType { get; set; }

        public List<ChipPortInfo> Ports { get; set; }

        public List<TGroupInfo> TGroups { get; set; }
    }
}
