/*
 * Three modes; the later names alias them, so FreeRunning equals Running.
 */
namespace Privito.Abstractions
{
    public enum PwmMode
    {
        Running,
        OneShot,
        Gated,
        FreeRunning = Running,
        Free_running = Running,
        One_shot = OneShot,
        GatedRun = Gated,
    }
}
