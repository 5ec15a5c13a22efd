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
    }
}
