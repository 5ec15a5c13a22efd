namespace Privito.Communication.APhy;

/// <summary>
/// Values start at 1, so zero is not a valid mode; BIST_MODE_MAX is a bound, not a mode.
/// </summary>
public enum BistModeEnum : byte
{
    BIST_MODE_BASIC = 1,
    BIST_MODE_EXTENDED = 2, /* Not fully supported in A-PHY SDK yet */
    BIST_MODE_MAX,

    // Other spellings: basic mode sends unit-data packets timed by a packet period, extended
    // mode bursts at a rate (ValUE's Mode4 and Mode5).
    BASIC = BIST_MODE_BASIC,
    EXTENDED = BIST_MODE_EXTENDED,
    MAX = BIST_MODE_MAX,
    FORMAT_IEEE_802_3_UNITDATA_MODE = BIST_MODE_BASIC,
    FORMAT_IEEE_802_3_EXTEND_MODE = BIST_MODE_EXTENDED,
    Mode4 = BIST_MODE_BASIC,
    Mode5 = BIST_MODE_EXTENDED,
}

/// <summary>
/// Payload-size type field of the BIST control register; its values are the BIST modes above.
/// </summary>
public enum cyletra_bist_payload_size_type_e : byte
{
    CYLETRA_BIST_PAYLOAD_SIZE_TYPE_RANDOM = BistModeEnum.BIST_MODE_BASIC,
    CYLETRA_BIST_PAYLOAD_SIZE_TYPE_EXTENDED = BistModeEnum.BIST_MODE_EXTENDED,
}
