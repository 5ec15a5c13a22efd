namespace Privito.Communication.APhy;

/// <summary>
/// Byte-sized, and the ordinal values must match the native state codes, so do not reorder them.
/// </summary>
public enum DeviceStateEnum : byte
{
    DEV_BOOT_STATE,            /*!< Device is in BOOT state */
    DEV_SW_PROTOCOL_STATE,      /*!< Device is in SW_PROTOCOL state */
    DEV_INIT_STATE,             /*!< Device is in INIT state */
    DEV_OPERATIONAL_STATE,      /*!< Device is in OPERATIONAL state */
    DEV_SLEEP_STATE,            /*!< Device is in SLEEP state */
    DEV_ERROR_STATE,             /*!< Device is in ERROR state */

    // Other spellings used by Privito.Discovering.
    DsStopped = DEV_BOOT_STATE,
    AppRun = DEV_SW_PROTOCOL_STATE,
    kDeviceState_Wait4Host = 6,
}
