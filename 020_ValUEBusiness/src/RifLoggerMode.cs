/*
 * RIF logger mode: Default (0) or LoggerBeaconMode (1).
 */
namespace ValUE.Business
{
    public enum RifLoggerMode
    {
        Default = 0,
        LoggerBeaconMode = 1
    }
}
