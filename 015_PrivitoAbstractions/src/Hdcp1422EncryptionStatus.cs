/*
 * Same six members in the same order as Hdcp1422AuthenticationStatus, so numeric casts between
 * them keep the name.
 */
namespace Privito.Abstractions
{
    public enum Hdcp1422EncryptionStatus
    {
        HdcpDisable,
        AuthenticationStart,
        AuthenticationEnd,
        AuthenticationFailed,
        EncryptionActive,
        EncryptionInactive
    }
}
