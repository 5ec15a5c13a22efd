namespace Privito.Abstractions
{
    /// <summary>
    /// Side of a two-sided chip. Zero means unset. The names of the source side (TX, A, Left, ...)
    /// are aliases of one value, and so are those of the sink side; leaf databases name sides by
    /// the element names TX and RX.
    /// </summary>
    public enum ChipSide
    {
        None = 0,
        Unknown = None,
        Unspecified = None,

        TX = 1,
        Tx = TX,
        A = TX,
        Left = TX,
        PortA = TX,
        SRC = TX,
        Source = TX,
        Host = TX,
        Master = TX,
        Pc = TX,
        Input = TX,

        RX = 2,
        Rx = RX,
        B = RX,
        Right = RX,
        PortB = RX,
        Sink = RX,
        Slave = RX,
        Line = RX,

        /// <summary>
        /// The whole chip of a family without sides.
        /// </summary>
        NA = 3,
        NotApplicable = NA,
        Entire = NA,
        Center = NA,
        FrontAndBack = NA,

        Inner = 4,
        Outer = 5,
        Carmen = 6,
    }
}
