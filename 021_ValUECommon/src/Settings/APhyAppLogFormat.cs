/*
 * Three formats; ShortUserLog and Hex equal Short, LongDebugLog equals Long.
 */
namespace ValUE.Common.Settings
{
    public enum APhyAppLogFormat
    {
        None,
        Short,
        Long,
        ShortUserLog = Short,
        LongDebugLog = Long,
        Hex = Short
    }
}
