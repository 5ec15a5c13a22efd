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
        APhyApp = 7,
        WebSocket = 8,

        // Other spellings of the same kinds, used by the programs.
        Undefined = None,
        Invalid = None,
        Serial = Uart,
        Vcp = Uart,
        I2C = I2c,
        Eth = Ethernet,
        ACmp = Acmp,
        ACPHY = Acmp,
        Mezzanine = Acmp,
        APhy = APhyApp,
    }
}
