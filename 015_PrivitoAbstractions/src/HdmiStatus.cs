/*
 * Three states; Connected is an alias of HdmiOn, value one.
 */
namespace Privito.Abstractions
{
    public enum HdmiStatus
    {
        NoHdmi,
        HdmiOn,
        HdcpOn,
        Connected = HdmiOn,
    }
}
