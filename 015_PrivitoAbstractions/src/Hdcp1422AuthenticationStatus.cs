/*
 * Six progress states whose names and positions match Hdcp1422EncryptionStatus one for one.
 */
namespace Privito.Abstractions
{
    public enum Hdcp1422AuthenticationStatus
    {
        HdcpDisable,
        AuthenticationStart,
        AuthenticationEnd,
        AuthenticationFailed,
        EncryptionActive,
        EncryptionInactive
    }
}
