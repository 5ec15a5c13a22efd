/*
 * Byte device ids: NONE is 0, VA7044 is 1, and the four VA7031 ids run 2 to 5. Every later name
 * aliases one of these, so Enum.GetValues returns repeated values and ToString may print any
 * alias.
 */
namespace Privito.Communication.APhy;

public enum Va70xxDeviceIdEnum : byte
{
    NONE = 0,
    VA7044,
    VA7031_0,
    VA7031_1,
    VA7031_2,
    VA7031_3,

    // Other spellings used by Privito.Discovering.
    Va7044_Id = VA7044,
    Va70xxDeviceIdVa7044 = VA7044,
    Va7031_0_Id = VA7031_0,
    Va7031_1_Id = VA7031_1,
    Va7031_2_Id = VA7031_2,
    Va7031_3_Id = VA7031_3,
    Va7031_0 = VA7031_0,
    Va7031_1 = VA7031_1,
    Va7031_2 = VA7031_2,
    Va7031_3 = VA7031_3,
    VA7044_Device = VA7044,
    VA7031_0_Device = VA7031_0,
    VA7031_1_Device = VA7031_1,
    VA7031_2_Device = VA7031_2,
    VA7031_3_Device = VA7031_3,
}
