/*
 * Gives Hdcp1422EncryptionStatus the same six member names, byte codes 0x00 to 0x05 and labels as
 * the authentication status converter, as a separate table for a distinct enum type. FromByte is a
 * plain static method and ToByte an extension. They are inverses, so decoding a byte and encoding
 * the result returns the original. Any value outside the six throws InvalidOperationException.
 */
using System;

namespace Privito.Abstractions
{
    public static class Hdcp1422EncryptionStatusExtension
    {
        /// <summary>
        /// Example: 0x01 decodes to AuthenticationStart, while 0x06 or any higher byte reaches the
        /// default branch and throws.
        /// </summary>
        public static Hdcp1422EncryptionStatus FromByte(byte data)
        {
            switch (data)
            {
                case 0x00:
                    return Hdcp1422EncryptionStatus.HdcpDisable;
                case 0x01:
                    return Hdcp1422EncryptionStatus.AuthenticationStart;
                case 0x02:
                    return Hdcp1422EncryptionStatus.AuthenticationEnd;
                case 0x03:
                    return Hdcp1422EncryptionStatus.AuthenticationFailed;
                case 0x04:
                    return Hdcp1422EncryptionStatus.EncryptionActive;
                case 0x05:
                    return Hdcp1422EncryptionStatus.EncryptionInactive;
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Encryption Status Value 0x{0} is not supported", data));
            }
        }

        /// <summary>
        /// Must mirror FromByte case for case. A code changed on one side only makes a decoded
        /// status encode to a different byte.
        /// </summary>
        public static byte ToByte(this Hdcp1422EncryptionStatus status)
        {
            switch (status)
            {
                case Hdcp1422EncryptionStatus.HdcpDisable:
                    return 0x00;
                case Hdcp1422EncryptionStatus.AuthenticationStart:
                    return 0x01;
                case Hdcp1422EncryptionStatus.AuthenticationEnd:
                    return 0x02;
                case Hdcp1422EncryptionStatus.AuthenticationFailed:
                    return 0x03;
                case Hdcp1422EncryptionStatus.EncryptionActive:
                    return 0x04;
                case Hdcp1422EncryptionStatus.EncryptionInactive:
                    return 0x05;
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Encryption Status Value {0} is not supported", status));
            }
        }

        /// <summary>
        /// Labels are the member names split into words, with HDCP upper-cased. For example,
        /// AuthenticationFailed becomes Authentication Failed.
        /// </summary>
        public static string GetDisplayName(this Hdcp1422EncryptionStatus status)
        {
            switch (status)
            {
                case Hdcp1422EncryptionStatus.HdcpDisable:
                    return "HDCP Disable";
                case Hdcp1422EncryptionStatus.AuthenticationStart:
                    return "Authentication Start";
                case Hdcp1422EncryptionStatus.AuthenticationEnd:
                    return "Authentication End";
                case Hdcp1422EncryptionStatus.AuthenticationFailed:
                    return "Authentication Failed";
                case Hdcp1422EncryptionStatus.EncryptionActive:
                    return "Encryption Active";
                case Hdcp1422EncryptionStatus.EncryptionInactive:
                    return "Encryption Inactive";
                // Reached only by values outside the six named members, such as an integer cast to
                // the enum.
                default:
                    throw new InvalidOperationException(string.Format("HDMI HDCP1422 Encryption Status Value {0} is not supported", status));
            }
        }
    }
}
