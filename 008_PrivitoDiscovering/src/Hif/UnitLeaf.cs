/*
 * Parses a dynamic-size unit description, default size 500, into per-chip records. ParseChips
 * reads a chip count and passes one shared ByteReader to ParseChip once per chip. Each chip struct
 * must therefore be consumed completely, or every later chip starts at the wrong offset. Chips
 * re-parses Data on every access.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class UnitLeaf : Leaf
    {
        public UnitLeaf()
            : base(LeafAddresses.Unit, 500)
        { }

        protected override Boolean IsDynamicSize
        {
            get { return true; }
        }

        public List<UnitLeafChipData> Chips
        {
            get
            {
                CheckIsValid();

                return ParseChips(Data);
            }
        }

        /// <summary>
        /// Layout per chip: a UInt16 subsystem id, a type byte, a port count followed by one byte
        /// per port, and a t-group count followed by one byte per id. Example: after a chip count
        /// of 1, the bytes for subsystem and type, then 2, p, p, 1, 7, give ports 1 and 2 and
        /// t-group list [7].
        /// </summary>
        private List<UnitLeafChipData> ParseChips(Byte[] data)
        {
            var chips = new List<UnitLeafChipData>();
            var reader = new ByteReader(data);

            Byte chipCount = reader.ReadByte();

            // Loop chip structs
            for (int i = 0; i < chipCount; i++)
            {
                UnitLeafChipData chip = ParseChip(reader);
                chips.Add(chip);
            }

            return chips;
        }

        private UnitLeafChipData ParseChip(ByteReader reader)
        {
            var chip = new UnitLeafChipData
            {
                SubsystemId = reader.ReadUInt16(),
                ChipType = reader.ReadByte()
            };

            // Parse link ports
            Byte linkPortCount = reader.ReadByte();

            for (int i = 0; i < linkPortCount; i++)
            {
                Byte portId = reader.ReadByte();
                // Ports are numbered from 1 by position and get LinkType.None; the port byte only
                // advances the reader.
                chip.Ports.Add(new ChipPortInfo((UInt16)(i + 1), LinkType.None));
            }

            // Parse t-group ids
            Byte tGroupCount = reader.ReadByte();

            for (int i = 0; i < tGroupCount; i++)
            {
                Byte tGroupId = reader.ReadByte();
                chip.TGroupIds.Add(tGroupId);
            }

            return chip;
        }
    }

    public class UnitLeafChipData
    {
        /// <summary>
        /// Both lists start empty so ParseChip can Add to them directly.
        /// </summary>
        public UnitLeafChipData()
        {
            Ports = new List<ChipPortInfo>();
            TGroupIds = new List<UInt16>();
        }

        public UInt16 SubsystemId { get; set; }

        public Byte ChipType { get; set; }

        public List<ChipPortInfo> Ports { get; set; }

        public List<UInt16> TGroupIds { get; set; }
    }
}
