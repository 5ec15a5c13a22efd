namespace Privito.Abstractions
{
    /// <summary>
    /// Bank types. The values are the bank type codes of flash headers, of the HIF bank leaves and
    /// of the selected image (A to D), so they stay fixed (see BankTypeMapper).
    /// </summary>
    public enum BankType : byte
    {
        SingleBank = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        Firmware = 5,
        Upt = 6,
        User = 7,
        Configuration = 8,
        Config = Configuration,
        Basic = 9,
        FullHealthy = 10,
        FullH = FullHealthy,
        FullDegraded = 11,
        FullD = FullDegraded,
        Application = 12,
        ApplicationFw = 13,
        Bootloader = 14,
        Header = 15,
        Key = 16,
        SW = 17,
        Emul = 18,
        Continuously = 19,
        OverlayBank = 20,
        APHY = 21,
        APhyConfig = 22,
        AQSPI = 23,
        Gen2ZeroBank = 24,
        Gen2BootLoader = 25,
        Gen2PowerOnData = 26,
        Gen2ApplicationFw = 27,
        ScBankN = 28,
        ScBankApp1 = 29,
        ScBankFullD = 30,
        ScBankParams = 31,
        ScBankUpdtApp = 32,
        ScBankUpdtUboot = 33,
    }
}
