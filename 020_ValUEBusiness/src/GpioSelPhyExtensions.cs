namespace ValUE.Business
{
    using System;
    using Privito.Communication.APhy;

    /// <summary>
    /// Provides extension method related to <see cref="GPIOSelPhySource"/>.
    /// </summary>
    public static class GpioSelPhyExtensions
    {
        /// <summary>
        /// Converts the given value to <see cref="GPIOSelPhySource"/>
        /// </summary>
        /// <param name="val">PHY source</param>
        /// <returns>Source</returns>
        public static GpioSelPhySourceIdEnum FromString(string val)
        {
            // Only phy0 to phy3 are accepted, in any letter case; anything else, such as "phy4",
            // throws InvalidOperationException. A null value throws NullReferenceException.
            switch (val.ToLower())
            {
                case "phy0":
                    return GpioSelPhySourceIdEnum.phy0;
                case "phy1":
                    return GpioSelPhySourceIdEnum.phy1;
                case "phy2":
                    return GpioSelPhySourceIdEnum.phy2;
                case "phy3":
                    return GpioSelPhySourceIdEnum.phy3;
                default:
                    throw new InvalidOperationException("gpio_sel_phy_source_id " + val + " is not supported");
            }
        }
    }
}
