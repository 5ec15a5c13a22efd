/*
 * Holds EEPROM access state; m_startTransaction marshals as one byte, and the I2C master context
 * is embedded by value.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

// EEPROM context
public struct AcmpEepromAccess
{
    public byte m_devAddr;
    public uint m_currentAddr;
    [MarshalAs(UnmanagedType.I1)]
    public bool m_startTransaction;
    public AcmpI2cMaster m_i2cMasterDrv;
}
