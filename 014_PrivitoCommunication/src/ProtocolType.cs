namespace Privito.Communication
{
    /// <summary>
    /// The "Over" names pair a protocol with the carrier it runs on.
    /// </summary>
    public enum ProtocolType
    {
        None = 0,
        Uart = 1,
        I2c = 2,
        Dbg = 3,
        Rif = 4,
        Hif1OverDbg = 5,
        Hif1OverI2c = 6,
        VcpOverDbg = 7,
        VcpOverRif = 8,
        VcpOverI2c = 9,
        VcpOverHid = 10,
        VcpOverEthernet = 11,
        Acmp = 12,
    }
}
