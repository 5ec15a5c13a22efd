/*
 * Uint codes with explicit values zero to 32, reserved slots named so every code in that range has
 * a name.
 */
namespace Privito.Abstractions
{
    public enum PType : uint
    {
        GeneralStatus = 0,
        Ethernet = 1,
        ClockInfo = 2,
        Reserved3 = 3,
        Reserved4 = 4,
        Reserved5 = 5,
        Reserved6 = 6,
        Reserved7 = 7,
        Reserved8 = 8,
        Reserved9 = 9,
        USB2 = 10,
        I2S = 11,
        Reserved12 = 12,
        Uart = 13,
        ABNet = 14,
        Reserved15 = 15,
        I2C = 16,
        BIST_FIX = 17,
        Reserved18 = 18,
        BIST_MIN = 19,
        Reserved20 = 20,
        Reserved21 = 21,
        Reserved22 = 22,
        MSIO_Frame_Sync = 23,
        Reserved24 = 24,
        Reserved25 = 25,
        USB3 = 26,
        Reserved27 = 27,
        Reserved28 = 28,
        Reserved29 = 29,
        Reserved30 = 30,
        Reserved31 = 31,
        Reserved32 = 32,
        /// <summary>
        /// Unknown is the largest uint, so it never collides with a numbered code; zero is
        /// GeneralStatus, so an unset value reads as that.
        /// </summary>
        Unknown = 0xFFFFFFFF,
    }
}
