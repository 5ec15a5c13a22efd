/*
 * The VL_SOC source has a single selection, code 0; FlexRay is an alias of it.
 */
namespace ValUE.Business.Hif
{
    public enum TestBusForTbaSourceVlSoc : byte
    {
        Unused = 0x0,
        FlexRay = Unused,
    }
}
