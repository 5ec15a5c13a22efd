/*
 * Protocols an exchange can name; None is the default value, zero.
 */
namespace Privito.Communication.Sharing
{
    public enum ShareProtocolType
    {
        None,
        Dbg,
        Hif1,
        Vcp,
        VcpOverDbg,
        Acmp
    }
}
