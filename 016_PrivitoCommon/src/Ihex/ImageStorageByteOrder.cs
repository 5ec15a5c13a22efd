namespace Privito.Common.Ihex
{
    /// <summary>
    /// Word byte order of a storage. Adapters whose order differs from their storage's reverse each
    /// 32-bit word. .hex and binary files are Direct; .upt and .ihex files are Reversed. An image is
    /// read in Intel HEX order, which is the Direct order of a .hex file.
    /// </summary>
    public enum ImageStorageByteOrder
    {
        Direct = 0,
        Reversed = 1,
        AsIs = Direct,
        BigEndian = Direct,
        LittleEndian = Reversed,
        IntelLittleEndian = Direct,
    }
}
