namespace Privito.Communication.APhy;

/// <summary>
/// Values are the chip IDs reported by hardware; 0xFFFF marks an unrecognized chip.
/// </summary>
public enum ChipIdEnum : ushort
{
    CHIP_ID_VA7042 = 0x00A2, /*!< VA7042 Chip ID */
    CHIP_ID_VA7042A = 0x00A7, /*!< VA7042A Chip ID */
    CHIP_ID_VA7044 = 0x00A4, /*!< VA7044 Chip ID */
    CHIP_ID_VA7004 = 0x00A8, /*!< VA7004 Chip ID */
    CHIP_ID_VA7031 = 0x00A1, /*!< VA7031 Chip ID */
    CHIP_ID_VA7021 = 0x00A3, /*!< VA7021 Chip ID */
    CHIP_ID_UNKNOWN = 0xFFFF
}
