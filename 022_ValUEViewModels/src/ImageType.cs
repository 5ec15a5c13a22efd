/*
 * Image kinds with fixed numeric values; NA, at -1, sits below all the others.
 */
namespace ValUE.ViewModels
{
    public enum ImageType
    {
        NA = -1,

        Basic = 0,

        Upt = 1,

        UserBank = 2,

        FullH = 3,

        FullD = 4,

        Multiple = 5,

        Internal = 6,

        Full = 7,
    }
}
