/*
 * Ushort product codes; Unknown is set to zero and the rest count up from it, ending with
 * CCTVDVREncoder at fifteen.
 */
namespace Privito.Abstractions
{
    public enum ProductType : ushort
    {
        Unknown = 0,
        ProductIsHDBaseTOnly,
        TV,
        Projector,
        AVR,
        BDP,
        GameConsole,
        MultiUserGameConsole,
        STB,
        MultiUserSTB,
        DVR,
        MultiUserDVR,
        PC,
        MultiuserPC,
        Camera,
        CCTVDVREncoder
    }
}
