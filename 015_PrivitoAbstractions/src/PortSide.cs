namespace Privito.Abstractions
{
    /// <summary>
    /// None is zero, In is one, Out is two.
    /// </summary>
    public enum PortSide
    {
        None,
        In,
        Out,
        Northbound,
        Southbound,
        Device,
        Undefined = None,
        Rx = In,
        RxSide = In,
        Sink = In,
        Tx = Out,
        TxSide = Out,
        Source = Out,
        North = Northbound,
        Down = Southbound,
    }
}
