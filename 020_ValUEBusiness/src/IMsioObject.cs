/*
 * Read-only description of one MSIO entry: its names, routing direction, number and matrix type.
 */
using Privito.Communication.APhy;

namespace ValUE.Business
{
    public interface IMsioObject
    {
        string Name { get; }
        string FullName { get; }
        MsioRxRoutingSourceEnum DirectionType { get; }
        byte Number { get; }
        msio_matrix_type Type { get; }
    }
}
