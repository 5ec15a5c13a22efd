using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

// Internal API context - base class
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct AcmpI2cMaster
{
    /// <summary>
    /// Native pointer to the SDK's I2C master function table.
    /// </summary>
    public nint pApi; //struct i2c_master_api*
    public byte m_pendingAcks;
    public byte m_pendingData;
    public byte m_activeChannel;
}
