/*
 * Declares byte-backed enums with explicit numeric values for target type, byte order and register
 * address width, plus an int-backed enum with implicit values.
 */
namespace Privito.Images
{
    public enum APhyConfigTargetType : byte
    {
        VA7044 = 0,
        VA7031 = 1,
        Sensor = 2,
    }

    public enum APhyConfigEndianness : byte
    {
        BigEndian = 0,
        LittleEndian = 1,
    }

    public enum APhyConfigTargetRegAddressSize : byte
    {
        OneByte = 0,
        TwoBytes = 1,
        FourBytes = 2,
    }

    public enum APhyConfigFilesOriginInfo
    {
        NotApplicable,
        AllConverted,
        SomeConverted,
        NoneConverted,
    }
}
