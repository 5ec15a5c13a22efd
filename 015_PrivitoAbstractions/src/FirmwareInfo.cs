using System;
using System.Linq;

namespace Privito.Abstractions
{
    /// <summary>
    /// Firmware info of a chip or an image. The common layout is 8 bytes in two big-endian words:
    /// word 1 = product code, flags (bit 0 source side, bit 1 full firmware, bit 2 USB-D, bit 3
    /// debug build), major, minor; word 2 = patch, revision, bank, family flags (bit 0 read by
    /// Gen3FirmwareInfo and APhyFirmwareInfo). Generation 1 (Ayalon) firmware has its own 4-byte
    /// layout. Images and UPT headers store word 2 first.
    /// </summary>
    public abstract class FirmwareInfo : IFirmware
    {
        public static FirmwareInfo Empty => EmptyFirmwareInfo.Instance;

        public byte[] Bytes { get; protected set; }

        public abstract ChipFamily Family { get; }

        public virtual ChipSide Side => Family.HasSides() ? (IsSrc ? ChipSide.TX : ChipSide.RX) : ChipSide.NA;

        public FirmwareVersion Version { get; set; }

        public bool IsSrc { get; set; }

        public bool IsFull { get; protected set; }

        public bool IsUsbD { get; protected set; }

        public bool IsDebug { get; protected set; }

        public virtual bool IsWaitState { get; set; }

        public virtual bool IsWaitForHost { get; set; }

        public virtual bool IsSwProtocol { get; set; }

        public FirmwareType Type { get; protected set; }

        public uint Bank { get; set; }

        /// <summary>
        /// Reads the common layout; a 4-byte value holds word 1 only, so its patch is 0.
        /// </summary>
        public virtual void Deserialize(byte[] bytes)
        {
            Bytes = bytes;
            var flags = bytes[1];
            IsSrc = (flags & 0x01) != 0;
            IsFull = (flags & 0x02) != 0;
            IsUsbD = (flags & 0x04) != 0;
            IsDebug = (flags & 0x08) != 0;
            var longForm = bytes.Length >= 8;
            Version = new FirmwareVersion(bytes[2], bytes[3], longForm ? bytes[4] : (byte)0, longForm ? bytes[5] : (byte)0);
            Bank = longForm ? bytes[6] : 0u;
        }

        /// <summary>
        /// Generation 3 chips that share a product code get the family of their chip type.
        /// </summary>
        public void ResolveSubProductFamily(ChipType type)
        {
            var family = type.GetFamily();
            if (this is Gen3FirmwareInfo gen3 && family.IsHdbtGen3())
                gen3.ChangeFamily(family);
        }

        public override string ToString() => Version.ToString();

        public static FirmwareInfo Parse(byte[] bytes) => Parse(bytes, FirmwareParsingContext.Standard);

        /// <summary>
        /// 4 bytes are Ayalon firmware info, except a register value whose product code names a
        /// later family; otherwise the product code in byte 0 chooses the family. An unknown code
        /// gives Empty.
        /// </summary>
        public static FirmwareInfo Parse(byte[] bytes, FirmwareParsingContext context)
        {
            var family = ProductCodes.ParseFamily(ParseProductCode(bytes));
            if (bytes.Length == 4 && !(context == FirmwareParsingContext.Register && family != ChipFamily.None && !family.IsHdbtGen1()))
                return new AyalonFirmwareInfo(bytes);
            return Parse(bytes, family);
        }

        public static FirmwareInfo Parse(byte[] bytes, ChipFamily family)
        {
            var info = Create(family);
            info.Deserialize(bytes);
            return info;
        }

        /// <summary>
        /// An empty info of the class that holds the family's firmware; Empty for families without
        /// firmware info.
        /// </summary>
        public static FirmwareInfo Create(ChipFamily family)
        {
            if (family.IsHdbtGen1())
                return new AyalonFirmwareInfo();
            if (family.IsHdbtGen2())
                return new DanFirmwareInfo();
            if (family.IsHdbtGen3())
                return new Gen3FirmwareInfo(family);
            if (family.IsAPhy())
                return new APhyFirmwareInfo(family);
            if (family == ChipFamily.Lattice)
                return new SpidermanFirmwareInfo(0, 0, 0);
            if (family == ChipFamily.ITE)
                return new IteFirmwareInfo(0);
            return Empty;
        }

        public static byte ParseProductCode(byte[] bytes) => bytes[0];

        /// <summary>
        /// The 8-byte info of a UPT header, word 2 first: patch, then the chip's product code,
        /// the source-side flag, major and minor.
        /// </summary>
        public static byte[] SerializeForUpt(ChipType chip, ChipSide side, FirmwareVersion version)
        {
            var word1 = new[] { ProductCodes.GetChipCode(chip), (byte)(side == ChipSide.TX ? 0x01 : 0x00), version.Major, version.Minor };
            var word2 = new[] { version.Patch, (byte)0, (byte)0, (byte)0 };
            return word2.Concat(word1).ToArray();
        }
    }
}
