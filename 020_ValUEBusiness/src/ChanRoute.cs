namespace ValUE.Business
{
    using Privito.Communication.APhy;
    using ValUE.Business;

    /// <summary>
    /// This class contains all the information required to make a Chan connection
    /// </summary>
    public class ChanRoute
    {
        /// <summary>
        /// Identifies the route to be supported in the current SW/HW. this is typically available for debiggae purpose.
        /// </summary>
        public bool IsRouted
        {
            // Defaults to false, so a route counts as supported only once this is set explicitly.
            get;
            set;
        }

        /// <summary>
        /// Identifies the exact source type for the route.
        /// </summary>
        public MsioRxRoutingSourceEnum pin_type
        {
            get;
            set;
        }

        /// <summary>
        /// Identifies the pin index/Gpio index to be added to the route.
        /// </summary>
        public byte pin_id
        {
            // One byte, so indexes range from 0 to 255. For TX routes this holds the output GPIO
            // number.
            get;
            set;
        }
    }
}
