/*
 * Converts Hdcp1422AuthenticationStatus to and from its one-byte code and to a display label.
 * FromByte and ToByte are inverse tables over codes 0x00 to 0x05, so a status read with FromByte
 * and written back with ToByte gives the same byte. All three methods throw
 * InvalidOperationException for anything outside those six values. FromByte is a plain static
 * method, not an extension.
 */
using System;

namespace Privito.Abstractions
{
    public static class Hdcp1422AuthenticationStatusExtension
    {
        /// <summary>
        /// Example: 0x03 decodes to AuthenticationFailed. Any byte from 0x06 to 0xFF falls to the
        /// default branch and throws.
        /// </summary>
        public static Hdcp1422AuthenticationStatus FromByte(byte data)
        {
            switch (data)
            {
                case 0x00:
                    return Hdcp1422AuthenticationStatus.HdcpDisable;
                case 0x01:
                    return Hdcp1422AuthenticationStatus.AuthenticationStart;
                case 0x02:
                    return Hdcp1422AuthenticationStatus.AuthenticationEnd;
                case 0x03:
                    return Hdcp1422AuthenticationStatus.AuthenticationFailed;
                case 0x04:
                    return Hdcp1422AuthenticationStatus.EncryptionActive;
                case 0x05:
                    return Hdcp1422AuthenticationStatus.EncryptionInactive;
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Authentication Status Value 0x{0} is not supported", data));
            }
        }

        /// <summary>
        /// Must mirror FromByte case for case, so that a decoded status encodes back to the byte it
        /// came from.
        /// </summary>
        public static byte ToByte(this Hdcp1422AuthenticationStatus status)
        {
            switch (status)
            {
                case Hdcp1422AuthenticationStatus.HdcpDisable:
                    return 0x00;
                case Hdcp1422AuthenticationStatus.AuthenticationStart:
                    return 0x01;
                case Hdcp1422AuthenticationStatus.AuthenticationEnd:
                    return 0x02;
                case Hdcp1422AuthenticationStatus.AuthenticationFailed:
                    return 0x03;
                case Hdcp1422AuthenticationStatus.EncryptionActive:
                    return 0x04;
                case Hdcp1422AuthenticationStatus.EncryptionInactive:
                    return 0x05;
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Authentication Status Value {0} is not supported", status));
            }
        }

        /// <summary>
        /// Labels split the member name into words, with HDCP upper-cased in HdcpDisable. For
        /// example, EncryptionInactive becomes Encryption Inactive.
        /// </summary>
        public static string GetDisplayName(this Hdcp1422AuthenticationStatus status)
        {
            switch (status)
            {
                case Hdcp1422AuthenticationStatus.HdcpDisable:
                    return "HDCP Disable";
                case Hdcp1422AuthenticationStatus.AuthenticationStart:
                    return "Authentication Start";
                case Hdcp1422AuthenticationStatus.AuthenticationEnd:
                    return "Authentication End";
                case Hdcp1422AuthenticationStatus.AuthenticationFailed:
                    return "Authentcation Failed";
                case Hdcp1422AuthenticationStatus.EncryptionActive:
                    return "Encryption Active";
                case Hdcp1422AuthenticationStatus.EncryptionInactive:
                    return "Encryption Inactive";
                // Only values outside the six named members, such as an integer cast to the enum,
                // reach this throw.
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Authentication Status Value {0} is not supported", status));
            }
        }
    }
}
