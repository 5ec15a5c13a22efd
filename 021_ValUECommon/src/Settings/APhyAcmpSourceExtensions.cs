namespace ValUE.Common.Settings
{
    /// <summary>
    /// Texts of the ACMP source choices in the options.
    /// </summary>
    public static class APhyAcmpSourceExtensions
    {
        public static string ToText(this APhyAcmpBusSource source) => source == APhyAcmpBusSource.Custom ? "Custom" : "Default";

        public static string ToText(this APhyAcmpAddressSource source) => source == APhyAcmpAddressSource.Custom ? "Custom" : "Default";
    }
}
