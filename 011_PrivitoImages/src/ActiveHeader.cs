/*
 * Reads and writes a header made of four 32-bit words followed by one 32-bit bank index per active
 * bank. The order is magic, version, size, count, then the indexes, and ImageWriter and
 * ImageReader use that same order. The constructors work out the size and count from the index
 * array. Deserialize rejects a wrong magic value, and a size that does not equal 16 plus four
 * bytes per index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Ihex;
using Privito.Abstractions;

namespace Privito.Images
{
    public class ActiveHeader
    {
        #region Properties
        public UInt32 MagicNumber { get; private set; }
        public UInt32 HeaderVersion { get; private set; }
        public UInt32 HeaderSize { get; private set; }
        public UInt32 ActiveBanksCount { get; private set; }
        public UInt32[] ActiveBanksIndexes { get; private set; }
        #endregion

        #region Constructors
        public ActiveHeader()
            : this(0, new UInt32[] { })
        {
        }

        public ActiveHeader(UInt32 version, UInt32[] activeBanks)
            : this(0xbaddc0de, version, activeBanks)
        {
        }

        public ActiveHeader(UInt32 magic, UInt32 version, UInt32[] activeBanks)
        {
            MagicNumber = magic;
            HeaderVersion = version;
            // The size is 16 bytes for the four fixed words plus 4 per index; for example, 3 banks
            // give 16 + 12 = 28.
            HeaderSize = (UInt32)(16 + activeBanks.Count() * 4);
            ActiveBanksCount = (UInt32)activeBanks.Length;
            // ToArray makes a new array, so later changes to the caller's array do not reach this
            // header.
            ActiveBanksIndexes = activeBanks.ToArray();
        }
        #endregion

        #region Serialization
        public void Serialize(ImageWriter writer)
        {
            writer.WriteUInt32(MagicNumber);
            writer.WriteUInt32(HeaderVersion);
            // Size and count are worked out again from ActiveBanksIndexes rather than taken from
            // the stored properties, so the written values always match the indexes that follow.
            writer.WriteUInt32((UInt32)(16 + ActiveBanksIndexes.Count() * 4));
            writer.WriteUInt32((UInt32)ActiveBanksIndexes.Count());

            foreach (var idx in ActiveBanksIndexes)
            {
                writer.WriteUInt32(idx);
            }
        }

        public void Deserialize(ImageReader reader)
        {
            MagicNumber = reader.ReadUInt32();

            // This check runs before any other field is read, so on this error the reader has used
            // up only four bytes.
            if (MagicNumber != 0xbaddc0de)
            {
                // Active Header isn't detected.
                throw new ImageParsingError("Active header is not detected.");
            }

            HeaderVersion = reader.ReadUInt32();
            HeaderSize = reader.ReadUInt32();
            ActiveBanksCount = reader.ReadUInt32();

            // Both sides are widened to 64 bits so the multiply cannot wrap. In 32 bits, a count
            // of 0x40000000 times 4 wraps to 0, and a size of 16 would then wrongly pass.
            if ((UInt64)HeaderSize != 16UL + (UInt64)ActiveBanksCount * 4UL)
            {
                throw new ImageParsingError("Active header size does not match active banks count.");
            }

            // The indexes are read only after the size check, so the loop runs exactly as many
            // times as the checked count says.
            var indexes = new List<UInt32>();
            for (UInt32 i = 0; i < ActiveBanksCount; i++)
            {
                indexes.Add(reader.ReadUInt32());
            }
            ActiveBanksIndexes = indexes.ToArray();
        }
        #endregion
    }
}
