/*
 * Engine role by HDMI side; HdmiInHdcpSlave is zero and the default.
 */
namespace Privito.Abstractions
{
    public enum HdcpEngineType
    {
        HdmiInHdcpSlave,
        HdmiOutHdcpMaster
    }
}
