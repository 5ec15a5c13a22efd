namespace Privito.Communication
{
    /// <summary>
    /// The numeric values are explicit, so they must stay stable.
    /// </summary>
    public enum InterfaceType
    {
        None = 0,
        Uart = 1,
        I2c = 2,
        Hid = 3,
        Ethernet = 4,
        Dte = 5,
        Acmp = 6,
    }
}
