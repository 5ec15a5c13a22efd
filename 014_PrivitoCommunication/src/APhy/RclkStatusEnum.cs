/*
 * Byte status codes: 0 unlock, 1 lock, 2 interrupt since the last poll.
 */
namespace Privito.Communication.APhy;

public enum RclkStatusEnum : byte
{
    RCLK_STATUS_UNLOCK = 0,
    RCLK_STATUS_LOCK = 1,
    RCLK_STATUS_INT_FROM_LAST_POLL = 2
}
