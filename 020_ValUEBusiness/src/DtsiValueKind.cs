/*
 * Kinds of value a Dtsi property can hold, from booleans to byte and cell data.
 */
namespace ValUE.Business
{
    public enum DtsiValueKind
    {
        Boolean,
        Integer,
        String,
        StringSet,
        Reference,
        StringArray,
        ByteData,
        CellData
    }
}
