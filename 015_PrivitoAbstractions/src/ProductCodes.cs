using System.Linq;

namespace Privito.Abstractions
{
    /// <summary>
    /// Product codes: the byte a chip reports for its type (e-fuse, chip id, firmware info byte 0,
    /// UPT header) and the family codes of flash headers. Chips that share a product code are told
    /// apart by a subcode (0 means none). Generation 1 chips use their own 4-bit codes.
    /// </summary>
    public static class ProductCodes
    {
        static readonly (ChipType Type, byte Code, byte Subcode)[] _chips =
        {
            (ChipType.Dan, 0x80, 0),
            (ChipType.Colligo, 0x81, 0),
            (ChipType.Mara, 0x82, 0),
            (ChipType.Sherman_RevA, 0x83, 0),
            (ChipType.Sherman_RevB, 0x84, 0),
            (ChipType.Vs3K, 0x90, 0),
            (ChipType.VS3000, 0x91, 0),
            (ChipType.VS6320, 0x92, 0),
            (ChipType.VS6321, 0x93, 0),
            (ChipType.Vs6620, 0x94, 0),
            (ChipType.Gen3_FXO, 0x95, 0),
            (ChipType.Gen3_ZC, 0x96, 0),
            (ChipType.Gen3_Select_SIP, 0x97, 0),
            (ChipType.Gen3_Select_Isolated, 0x98, 0),
            (ChipType.Gen3_ZC_Select_Isolated, 0x99, 0),
            (ChipType.Gen3_Ethernet, 0x9A, 0),
            (ChipType.IoPhoenix00, 0x9B, 0),
            (ChipType.IoPhoenix01, 0x9C, 0),
            (ChipType.IoPhoenixBootLoader, 0x9D, 0),
            (ChipType.Generic, 0x9E, 0),
            (ChipType.Exceed, 0x9F, 0),
            (ChipType.Exceed41000, 0xA0, 0),
            (ChipType.Va41000, 0xA1, 0),
            (ChipType.Va41xx, 0xA2, 0),
            (ChipType.VA41620, 0xA3, 0),
            (ChipType.VA41629, 0xA4, 0),
            (ChipType.Va6000, 0xA5, 0),
            (ChipType.VA6K, 0xA6, 0),
            (ChipType.VA6003, 0xA7, 0),
            (ChipType.Va6100, 0xA8, 0),
            (ChipType.Callisto, 0xA9, 0),
            (ChipType.Callisto6xx, 0xAA, 0),
            (ChipType.Cheetah, 0xAB, 0),
            (ChipType.Puma, 0xAC, 0),
            (ChipType.VC500, 0xAD, 0),
            (ChipType.IC_VENICE_V1, 0xAE, 0),
            (ChipType.Eagle, 0xAF, 0),
            (ChipType.HawkEye, 0xB0, 0),
            (ChipType.HawkEyeHf2Tx, 0xB0, 1),
            (ChipType.HawkEyeHf3Tx, 0xB0, 2),
            (ChipType.SpidermanEQ, 0xB1, 0),
            (ChipType.SdiTx, 0xB2, 0),
            (ChipType.VN8825B00, 0xB3, 0),
            (ChipType.Va7000, 0xC0, 0),
            (ChipType.Va7031, 0xC1, 0),
            (ChipType.Va7031Ip, 0xC2, 0),
            (ChipType.Va7044, 0xC3, 0),
            (ChipType.Gen3_APhy_M, 0xC4, 0),
            (ChipType.Gen3_APhy_G4, 0xC5, 0),
            (ChipType.Lattice, 0xD0, 0),
            (ChipType.IT6670, 0xD1, 0),
            (ChipType.Sil9396EQ, 0xD2, 0),
            (ChipType.Sil9396TR, 0xD3, 0),
            (ChipType.S5_0X10001000, 0xD4, 0),
        };

        /// <summary>
        /// Generation 1 chip codes, as the Ayalon firmware info (high nibble of byte 0) and the
        /// bonding register give them.
        /// </summary>
        static readonly ChipType[] _gen1Chips = { ChipType.Ayalon, ChipType.AYLCTAPRD, ChipType.HD011, ChipType.VCN2K, ChipType.Va10430 };

        /// <summary>
        /// Family codes of the bonding register (bits 16-23), one per HDBaseT generation; above
        /// them the register holds a chip's product code (the A-PHY chips).
        /// </summary>
        static readonly ChipFamily[] _bndRegFamilies = { ChipFamily.Unknown, ChipFamily.Gen1, ChipFamily.Gen1Plus, ChipFamily.Gen2, ChipFamily.Gen3 };

        public static ChipType ParseChip(byte code) => ParseChip(code, 0);

        /// <summary>
        /// An unknown subcode gives the chip of the plain code.
        /// </summary>
        public static ChipType ParseChip(byte code, byte subcode)
        {
            var chip = _chips.FirstOrDefault(x => x.Code == code && x.Subcode == subcode).Type;
            return chip != ChipType.Unknown ? chip : _chips.FirstOrDefault(x => x.Code == code && x.Subcode == 0).Type;
        }

        public static ChipType ParseChipUpt(byte code, byte subcode) => ParseChip(code, subcode);

        public static ChipType ParseChipGen1(byte code) => code < _gen1Chips.Length ? _gen1Chips[code] : ChipType.Unknown;

        public static ChipType ParseChipGen1BndReg(byte code) => ParseChipGen1(code);

        public static ChipFamily ParseFamily(byte code) => ParseChip(code).GetFamily();

        public static ChipFamily ParseFamilyBndReg(byte code) => code < _bndRegFamilies.Length ? _bndRegFamilies[code] : ParseFamily(code);

        /// <summary>
        /// The product code of the family's default chip type; 0 when the family has none.
        /// </summary>
        public static ushort GetFamilyCode(ChipFamily family) => GetChipCode(family.DefaultChipType());

        public static byte GetChipCode(ChipType type) => _chips.FirstOrDefault(x => x.Type == type).Code;

        public static bool HasChipSubcode(ChipType type) => GetChipSubcode(type) != 0;

        public static byte GetChipSubcode(ChipType type) => _chips.FirstOrDefault(x => x.Type == type).Subcode;
    }
}
