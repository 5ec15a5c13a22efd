/*
 * PWM operating modes: free running, one shot, gated or disabled.
 */
namespace ValUE.Business
{
    public enum PwmState
    {
        FreeRunning,
        OneShot,
        Gated,
        Disabled
    }
}
