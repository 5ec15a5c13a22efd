namespace ValUE.Business.Bist
{
    /// <summary>
    /// How the BIST generator sends: not configured, a fixed number of packets, or until stopped.
    /// </summary>
    public enum BistGeneratorMode
    {
        None,
        SingleBurst,
        Continuous,
    }
}
