/*
 * Explicit status codes zero through eight; Unknown_Error is zero, so an unset value reads as an
 * error.
 */
namespace Privito.Abstractions
{
    public enum Va70xxLinkStatus
    {
        Unknown_Error = 0,
        Power_Up = 1,
        Start_Up = 2,
        Sleep = 3,
        Normal = 4,
        Reserved = 5,
        Alarm = 6,
        DownBadLink = 7,
        MASTER_SLAVE_POWER_GOOD_CORE_GOOD_RATE_LOCK = 8,
    }
}
