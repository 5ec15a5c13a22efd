/*
 * Holds one patch entry (table id, offset and a settable value) and packs it into two 32-bit
 * words: a position word, then the value.
 */
using System.Collections.Generic;

namespace ValUE.Business.APhyPatches
{
    public class APhyPatchRecord
    {
        private const int ROM_TABLE_ID_MASK = 0x1F;
        private const int ROM_OFFSET_MASK = 0x7FF;
        private const int ROM_OFFSET_OFFSET = 5;

        public byte TableId { get; }
        public ushort Offset { get; }
        public uint Value { get; set; }        

        public APhyPatchRecord(byte tableId, ushort offset)
        {
            TableId = tableId;
            Offset = offset;
        }

        /// <summary>
        /// The position word keeps the low 5 bits of TableId in bits 0 to 4 and the low 11 bits of
        /// Offset in bits 5 to 15. For example, table 0x03 with offset 0x010 gives 0x203. Higher
        /// bits of either field are dropped.
        /// </summary>
        public uint[] Pack()
        {
            List<uint> result = new List<uint>();

            int post = 0;
            post |= (int)(TableId & ROM_TABLE_ID_MASK);
            post |= (int)((Offset & ROM_OFFSET_MASK) << ROM_OFFSET_OFFSET);
            result.Add((uint)post);

            result.Add(Value);

            return result.ToArray();
        }
    }
}
