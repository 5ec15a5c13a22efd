namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Chart values are explicit ints, so they can be saved and read back.
    /// </summary>
    public enum ChartType : int
    {
        Hpd = 0,
        HpdVs3k = 1,
        Mse = 2,
        Mae = 3,
        MaxError = 4,
        RetRate = 5,
        Per = 6,
        Ber = 7,
        Temperature = 8,
        LinkStatus = 9,
        LinkQuality = 10,
        BIST_BER_1 = 11,
        Overview = 12,
        HDMI = 13,
        CONFIG = 14,
        AUTO_TUNE = 15,
        AUTO_CABLE_LEN = 16,
        CHANNEL = 17,
        Zoomed = 18,
        HPD_5V = Hpd,
        TotalBER = Ber,
        TEMPERATURE = Temperature,
    }
}
