namespace ValUE.Business
{
    using System;
    using Privito.Communication.APhy;

    /// <summary>
    /// Contains extension methid related to <see cref="MsioRxRouting"/>.
    /// </summary>
    public static class RxRoutingInfoExtensions
    {
        /// <summary>
        /// Converts the RX route info to <see cref="ChanRoute"/>
        /// </summary>
        /// <param name="info">RX routing info</param>
        /// <returns>Route</returns>
        public static ChanRoute ToChanRoute(this MsioRxRouting info)
        {
            // IsRouted is not set here and stays false; the route-info structs fill it in after
            // this call.
            return new ChanRoute { pin_id = info.sourceIndex, pin_type = info.selSource };
        }

        /// <summary>
        /// Converts the <see cref="MsioRxRoutingSourceEnum"/> to <see cref="msio_matrix_type"/>.
        /// </summary>
        /// <param name="rxRoutingSource">Routing source</param>
        /// <returns>Matrix type</returns>
        private static msio_matrix_type MsioRxRoutingSourceEnumToMsio_matrix_type(MsioRxRoutingSourceEnum rxRoutingSource)
        {
            // Only the two master sources map to a matrix type; any other source throws
            // NotSupportedException instead of falling back to a default.
            switch (rxRoutingSource)
            {
                case MsioRxRoutingSourceEnum.msio_rx_pin_master_cpu: // In the P&U the CPU loopback is also represented as D2M, so in the routing the RX shares the same type.
                    return msio_matrix_type.msio_matrix_type_d2m;
                case MsioRxRoutingSourceEnum.msio_rx_pin_master_d2m: // In the P&U the loopback is not via D2D but rather from the D2M and the rx matrix. Such we need to configre the receiver to be D2M.
                    return msio_matrix_type.msio_matrix_type_bist;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
