/*
 * SFP page index: A0 is 0 and A2 is 1, with PAGE_ aliases sharing those values.
 */
namespace ValUE.Business
{
    public enum SfpPage : byte
    {
        A0 = 0,
        A2 = 1,
        PAGE_A0h = A0,
        PAGE_A2h = A2
    }
}
