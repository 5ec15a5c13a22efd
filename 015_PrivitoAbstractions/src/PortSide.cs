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
        // The CSI source block is driven as the Rx side and the sink ports as the Tx side.
        Source = In,
        Tx = Out,
        TxSide = Out,
        Sink = Out,
        North = Northbound,
        Down = Southbound,
    }
}
