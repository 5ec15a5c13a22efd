/*
 * Bank identifiers with fixed numeric values; the value 2 has no member.
 */
namespace ValUE.Business.Enums
{
    public enum BankId : int
    {
        Basic = 0,
        Upt = 1,
        FullUsbH = 3,
        FullUsbD = 4,
        Multiple = 5,
    }
}
