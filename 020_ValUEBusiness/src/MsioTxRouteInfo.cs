namespace ValUE.Business
{
    using Privito.Communication.APhy;
    using ValUE.Business;

    /// <summary>
    /// Holds information about the Mimo TX to be configured to <see cref="IMuxIpModule"/>.
    /// </summary>
    public struct MsioTxRouteInfo
    {
        /// <summary>
        /// Identifies whether this route is supported on hardware
        /// </summary>
        public bool IsRouted
        {
            get;
            set;
        }

        /// <summary>
        /// Identifies the Tx routing info
        /// </summary>
        public MsioTxRouting txRouting
        {
            get;
            set;
        }

        /// <summary>
        /// Helps to convert the Tx route info to <see cref="ChanRoute"/>.
        /// </summary>
        /// <returns>Chan Route</returns>
        public ChanRoute ToChanRoute()
        {
            // The route from txRouting starts with IsRouted false; this copies the struct's flag
            // onto it, otherwise every TX route reads as unsupported.
            var route = txRouting.ToChanRoute();
            route.IsRouted = IsRouted;
            return route;
        }
    }
}
