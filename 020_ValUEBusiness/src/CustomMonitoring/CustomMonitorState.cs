/*
 * Run states of a custom monitor: idle, running or paused.
 */
namespace ValUE.Business.CustomMonitoring
{
    public enum CustomMonitorState
    {
        IDLE,
        RUNNING,
        PAUSED
    }
}
