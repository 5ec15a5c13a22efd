/*
 * Converts the flag byte both ways by plain cast and tests each flag by bit mask, so a combination
 * such as 3 means inserting and extracting.
 */
using System;

namespace Privito.Abstractions
{
    /// <summary>
    /// Audio insertion/extraction flags; the leaf byte is the flag value.
    /// </summary>
    [Flags]
    public enum AieMode : byte
    {
        None = 0,
        Inserting = 1,
        Extracting = 2,
        Duplicating = 4,
    }

    public static class AieModeExtensions
    {
        public static byte Serialize(AieMode mode) => (byte)mode;

        /// <summary>
        /// Nothing is checked, so undefined bits such as 0x08 survive the cast and are ignored by
        /// the Has helpers.
        /// </summary>
        public static AieMode Deserialize(byte value) => (AieMode)value;

        public static bool HasInsertionFlag(this AieMode mode) => (mode & AieMode.Inserting) != 0;

        public static bool HasExtractionFlag(this AieMode mode) => (mode & AieMode.Extracting) != 0;

        public static bool HasDuplicationFlag(this AieMode mode) => (mode & AieMode.Duplicating) != 0;
    }
}
