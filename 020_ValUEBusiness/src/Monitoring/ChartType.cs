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
        HDMI = 13,
        CONFIG = 14,
        AUTO_TUNE = 15,
        AUTO_CABLE_LEN = 16,
        CHANNEL = 17,
        HPD_5V = Hpd,
        TotalBER = Ber,
        TEMPERATURE = Temperature,
        // Names the charts ask the threshold resolver with: the BIST BER chart (Va70xx), the
        // max-error overview chart and the zoomed link status chart.
        BIST_BER_1 = Ber,
        Overview = MaxError,
        Zoomed = LinkStatus,
    }
}
