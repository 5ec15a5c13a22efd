/*
 * Holds a four-byte firmware version and gives it ordering, stepping and text forms. Raw packs the
 * parts into one 32-bit number, and equality, hashing, CompareTo and every comparison operator use
 * it, so the revision counts there. IsGE, IsL, Increment and Decrement work on major.minor.patch
 * only. ToString and TryParse are inverse text forms, and Format adds a "*" form for maximal
 * parts.
 */
using System;
using System.Globalization;

namespace Privito.Abstractions
{
    /// <summary>
    /// Firmware version major.minor.patch with an optional revision, each part a byte. 255 in a
    /// part means "any" at the top of a range; versions order by major, minor, patch, revision.
    /// </summary>
    public struct FirmwareVersion : IEquatable<FirmwareVersion>, IComparable<FirmwareVersion>, IComparable
    {
        /// <summary>
        /// All four parts are 0, and default(FirmwareVersion) equals it, so an unset field or a
        /// failed TryParse reads as empty.
        /// </summary>
        public static readonly FirmwareVersion Empty = new FirmwareVersion();

        /// <summary>
        /// These versions are in no particular order; FW_5_00_126 is 5.0.126 and sorts below
        /// FW_5_0_155, which is declared above it. Each has revision 0 except FW_7_0_5_2.
        /// </summary>
        public static readonly FirmwareVersion FW_1_2_2 = new FirmwareVersion(1, 2, 2);
        public static readonly FirmwareVersion FW_1_11_0 = new FirmwareVersion(1, 11, 0);
        public static readonly FirmwareVersion FW_1_12_1 = new FirmwareVersion(1, 12, 1);
        public static readonly FirmwareVersion FW_1_14_0 = new FirmwareVersion(1, 14, 0);
        public static readonly FirmwareVersion FW_2_3_20 = new FirmwareVersion(2, 3, 20);
        public static readonly FirmwareVersion FW_2_50_31 = new FirmwareVersion(2, 50, 31);
        public static readonly FirmwareVersion FW_3_3_5 = new FirmwareVersion(3, 3, 5);
        public static readonly FirmwareVersion FW_3_4_33 = new FirmwareVersion(3, 4, 33);
        public static readonly FirmwareVersion FW_3_4_50 = new FirmwareVersion(3, 4, 50);
        public static readonly FirmwareVersion FW_4_0_25 = new FirmwareVersion(4, 0, 25);
        public static readonly FirmwareVersion FW_4_0_28 = new FirmwareVersion(4, 0, 28);
        public static readonly FirmwareVersion FW_4_1_25 = new FirmwareVersion(4, 1, 25);
        public static readonly FirmwareVersion FW_4_1_38 = new FirmwareVersion(4, 1, 38);
        public static readonly FirmwareVersion FW_4_2_6 = new FirmwareVersion(4, 2, 6);
        public static readonly FirmwareVersion FW_5_0_0 = new FirmwareVersion(5, 0, 0);
        public static readonly FirmwareVersion FW_5_0_155 = new FirmwareVersion(5, 0, 155);
        public static readonly FirmwareVersion FW_5_00_126 = new FirmwareVersion(5, 0, 126);
        public static readonly FirmwareVersion FW_5_1_5 = new FirmwareVersion(5, 1, 5);
        public static readonly FirmwareVersion FW_5_5_19 = new FirmwareVersion(5, 5, 19);
        public static readonly FirmwareVersion FW_6_0_10 = new FirmwareVersion(6, 0, 10);
        public static readonly FirmwareVersion FW_6_1_0 = new FirmwareVersion(6, 1, 0);
        public static readonly FirmwareVersion FW_6_4_0 = new FirmwareVersion(6, 4, 0);
        public static readonly FirmwareVersion FW_6_4_6 = new FirmwareVersion(6, 4, 6);
        public static readonly FirmwareVersion FW_7_0_2 = new FirmwareVersion(7, 0, 2);
        public static readonly FirmwareVersion FW_7_0_3 = new FirmwareVersion(7, 0, 3);
        public static readonly FirmwareVersion FW_7_0_5_2 = new FirmwareVersion(7, 0, 5, 2);
        public static readonly FirmwareVersion FW_7_0_6 = new FirmwareVersion(7, 0, 6);
        public static readonly FirmwareVersion FW_7_1_15 = new FirmwareVersion(7, 1, 15);
        public static readonly FirmwareVersion FW_7_4_3 = new FirmwareVersion(7, 4, 3);
        public static readonly FirmwareVersion FW_30_7_1 = new FirmwareVersion(30, 7, 1);
        public static readonly FirmwareVersion FW_30_9_0 = new FirmwareVersion(30, 9, 0);
        public static readonly FirmwareVersion FW_30_9_1 = new FirmwareVersion(30, 9, 1);
        public static readonly FirmwareVersion FW_31_2_0 = new FirmwareVersion(31, 2, 0);

        public byte Major { get; }
        public byte Minor { get; }
        public byte Patch { get; }
        public byte Revision { get; }

        public FirmwareVersion(byte major, byte minor, byte patch) : this(major, minor, patch, (byte)0)
        {
        }

        public FirmwareVersion(byte major, byte minor, byte patch, byte revision)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            Revision = revision;
        }

        /// <summary>
        /// The checked cast makes a revision outside 0..255 throw OverflowException instead of
        /// wrapping, even in an unchecked build.
        /// </summary>
        public FirmwareVersion(byte major, byte minor, byte patch, int revision) : this(major, minor, patch, checked((byte)revision))
        {
        }

        /// <summary>
        /// Uses the same checked conversion for each part, so new FirmwareVersion(1, 256, 0)
        /// throws; the revision is 0.
        /// </summary>
        public FirmwareVersion(int major, int minor, int patch) : this(checked((byte)major), checked((byte)minor), checked((byte)patch))
        {
        }

        /// <summary>
        /// Takes "major.minor.patch" or "major.minor.patch.revision"; anything else throws.
        /// </summary>
        public FirmwareVersion(string version)
        {
            if (!TryParse(version, out var parsed))
                throw new FormatException($"Invalid firmware version: \"{version}\".");
            // A struct constructor may assign this, which sets all four parts from the parsed
            // value at once.
            this = parsed;
        }

        /// <summary>
        /// The four parts packed big-endian: major in the top byte, revision in the lowest.
        /// </summary>
        public uint Raw => (uint)(Major << 24 | Minor << 16 | Patch << 8 | Revision);

        public bool IsEmpty => this == Empty;

        public bool IsMinimal => Major == 0 && IsMinimalMinor;
        public bool IsMaximal => Major == byte.MaxValue && IsMaximalMinor;
        public bool IsMinimalMinor => Minor == 0 && IsMinimalPatch;
        public bool IsMaximalMinor => Minor == byte.MaxValue && IsMaximalPatch;
        public bool IsMinimalPatch => Patch == 0;
        public bool IsMaximalPatch => Patch == byte.MaxValue;

        /// <summary>
        /// The inverse of Raw: 0x01020304 gives 1.2.3.4.
        /// </summary>
        public static FirmwareVersion FromUInt32(uint raw) =>
            new FirmwareVersion((byte)(raw >> 24), (byte)(raw >> 16), (byte)(raw >> 8), (byte)raw);

        /// <summary>
        /// The next major.minor.patch, carrying 255 over into the part above; the maximal version
        /// stays as it is. The revision is dropped.
        /// </summary>
        public FirmwareVersion Increment()
        {
            // Packs the three parts into 24 bits so that adding 1 carries: 1.2.255 is 0x0102FF,
            // plus 1 is 0x010300, which gives 1.3.0. Only 255.255.255 goes past 0xFFFFFF, and then
            // this is returned unchanged, revision included.
            var value = (Major << 16 | Minor << 8 | Patch) + 1;
            return value > 0xFFFFFF ? this : new FirmwareVersion((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// The previous major.minor.patch, borrowing 255 from the part above; the minimal version
        /// stays as it is. The revision is dropped.
        /// </summary>
        public FirmwareVersion Decrement()
        {
            // Subtracting 1 borrows the same way: 1.3.0 becomes 0x0102FF, which is 1.2.255. Only
            // 0.0.0 goes below zero, and it is returned as it is, revision included.
            var value = (Major << 16 | Minor << 8 | Patch) - 1;
            return value < 0 ? this : new FirmwareVersion((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        public bool IsGE(int major, int minor, int patch) => Compare(major, minor, patch) >= 0;

        public bool IsL(int major, int minor, int patch) => Compare(major, minor, patch) < 0;

        /// <summary>
        /// Takes a version set such as "1.2.*, 2.0.0-2.3.*" (see FirmwareVersionSet.Parse).
        /// </summary>
        public bool IsInRange(string range) => FirmwareVersionSet.Parse(ChipFamily.None, range).Includes(ChipFamily.None, this);

        /// <summary>
        /// Compares part by part as ints, so bounds above 255 work: every version passes IsL(256,
        /// 0, 0). Callers use only the sign of the result.
        /// </summary>
        int Compare(int major, int minor, int patch)
        {
            if (Major != major) return ((int)Major).CompareTo(major);
            if (Minor != minor) return ((int)Minor).CompareTo(minor);
            return ((int)Patch).CompareTo(patch);
        }

        /// <summary>
        /// Human-readable text shows a maximal part and all parts after it as "*", so 1.255.255
        /// reads "1.*" and 255.255.255 reads "*". Plain text is ToString.
        /// </summary>
        public string Format(bool humanReadable)
        {
            // The checks run from the widest pattern down, so 255.255.255 gives "*" and not
            // "255.*". A maximal part hides the revision, so 2.3.255 reads "2.3.*". A leading 255
            // alone is not special: 255.3.4 reads "255.3.4".
            if (!humanReadable)
                return ToString();
            if (IsMaximal)
                return "*";
            if (IsMaximalMinor)
                return $"{Major}.*";
            if (IsMaximalPatch)
                return $"{Major}.{Minor}.*";
            return ToString();
        }

        /// <summary>
        /// "major.minor.patch", with ".revision" only when the revision is not 0; TryParse reads
        /// it back.
        /// </summary>
        public override string ToString() =>
            Revision == 0 ? $"{Major}.{Minor}.{Patch}" : $"{Major}.{Minor}.{Patch}.{Revision}";

        /// <summary>
        /// Accepts three or four dot-separated decimal parts of 0..255, with spaces allowed around
        /// the whole text or any part. "1.2", "1..2", "-1.2.3" and "1.2.256" all fail. On failure
        /// version is Empty, and null text returns false.
        /// </summary>
        public static bool TryParse(string text, out FirmwareVersion version)
        {
            version = Empty;
            var parts = text?.Trim().Split('.');
            if (parts == null || parts.Length < 3 || parts.Length > 4)
                return false;
            // A three-part text leaves values[3] at 0, so the revision is 0.
            var values = new byte[4];
            for (int i = 0; i < parts.Length; i++)
            {
                // NumberStyles.None allows digits only, with no sign or whitespace, which is why
                // each part is trimmed first. InvariantCulture keeps the result the same on every
                // machine culture.
                if (!byte.TryParse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }
            version = new FirmwareVersion(values[0], values[1], values[2], values[3]);
            return true;
        }

        /// <summary>
        /// On a tie Min and Max return a; equal versions share Raw, so the two cannot be told
        /// apart.
        /// </summary>
        public static FirmwareVersion Min(FirmwareVersion a, FirmwareVersion b) => a <= b ? a : b;

        public static FirmwareVersion Max(FirmwareVersion a, FirmwareVersion b) => a >= b ? a : b;

        public int CompareTo(FirmwareVersion other) => Raw.CompareTo(other.Raw);

        /// <summary>
        /// Throws when obj is null or not a FirmwareVersion, because the cast unboxes.
        /// </summary>
        int IComparable.CompareTo(object obj) => CompareTo((FirmwareVersion)obj);

        public bool Equals(FirmwareVersion other) => Raw == other.Raw;

        public override bool Equals(object obj) => obj is FirmwareVersion other && Equals(other);

        /// <summary>
        /// Raw reinterpreted as an int; equal versions share Raw and so share a hash.
        /// </summary>
        public override int GetHashCode() => (int)Raw;

        /// <summary>
        /// All six operators go through Equals and CompareTo, so they too compare by Raw.
        /// </summary>
        public static bool operator ==(FirmwareVersion a, FirmwareVersion b) => a.Equals(b);
        public static bool operator !=(FirmwareVersion a, FirmwareVersion b) => !a.Equals(b);
        public static bool operator <(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) < 0;
        public static bool operator <=(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) <= 0;
        public static bool operator >(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) > 0;
        public static bool operator >=(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) >= 0;
    }
}
