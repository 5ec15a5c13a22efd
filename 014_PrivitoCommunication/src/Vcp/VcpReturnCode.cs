/*
 * Byte result codes for VCP responses, ranging from 0 to 8.
 */
namespace Privito.Communication.Vcp
{
    public enum VcpReturnCode : byte
    {
        /// <summary>
        /// Ok aliases this value, so both names compare equal and ToString on zero may print either
        /// name.
        /// </summary>
        Acknowledgement = 0,
        ChecksumError = 1,
        InvalidNumberOfFrames = 2,
        InvalidFrameLength = 3,
        InvalidVcpType = 4,
        InvalidVcpSubType = 5,
        InvalidStartByte = 6,
        ResponseNotReady = 7,
        UnknownSubsystemId = 8,

        // Other spelling used by the programs.
        Ok = Acknowledgement
    }
}
