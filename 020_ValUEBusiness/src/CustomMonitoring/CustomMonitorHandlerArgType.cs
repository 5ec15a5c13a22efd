/*
 * Argument types a custom monitor handler can take: object, UInt32, double or string.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum CustomMonitorHandlerArgType
    {
        Obj,
        UInt32,
        Double,
        String
    }
}
