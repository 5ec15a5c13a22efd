/*
 * Link modes zero through nine; the last four names are aliases, such as Lr250 equal to
 * LongReachMode250, and UsingStraps is the default.
 */
namespace Privito.Abstractions
{
    public enum LinkMode
    {
        UsingStraps,
        LongReachMode250,
        HDBaseTMode500,
        LinkIsNotActive,
        Annapurna,
        Netmate1,
        Netmate2,
        INTERNAL_DAN_OVL,
        EXTERNAL_DAN_OVL,
        NotAvailable,
        AccordingToStrapPin = UsingStraps,
        Lr250 = LongReachMode250,
        Hdbt500 = HDBaseTMode500,
        NotActive = LinkIsNotActive,
    }
}
