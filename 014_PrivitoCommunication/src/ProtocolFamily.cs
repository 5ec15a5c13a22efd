/*
 * Names protocol families, with None as zero and the default value.
 */
namespace Privito.Communication
{
    public enum ProtocolFamily
    {
        None = 0,
        DBG = 1,
        HIF1 = 2,
        VCP = 3,
        ACMP = 4,
    }
}
