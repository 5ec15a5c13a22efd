namespace ValUE.Business
{
    using Privito.Communication.APhy;
    using ValUE.Business;

    /// <summary>
    /// Holds information about the Mimo RX to be configured to <see cref="IMuxIpModule"/>.
    /// </summary>
    public struct MsioRxRouteInfo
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
        /// Identifies the source and index of chan
        /// </summary>
        public MsioRxRouting rxRouting
        {
            get;
            set;
        }

        /// <summary>
        /// Helps to convert the Rx route info to <see cref="ChanRoute"/>.
        /// </summary>
        /// <returns>Chan Route</returns>
        public ChanRoute ToChanRoute()
        {
            // ToChanRoute builds a fresh ChanRoute with IsRouted left false, so the flag is copied
            // afterwards; dropping this line would mark every route as unsupported.
            var route = rxRouting.ToChanRoute();
            route.IsRouted = IsRouted;
            return route;
        }
    }
}
