/*
 * Adaptor direction; Rx and Tx alias In and Out, None is zero.
 */
namespace Privito.Abstractions
{
    public enum TAdaptorDirection
    {
        None,
        In,
        Out,
        LeftDecoder,
        RightDecoder,
        Transparent,
        Rx = In,
        Tx = Out,
    }
}
