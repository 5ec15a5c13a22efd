namespace ValUE.Business
{
    using Privito.Communication.APhy;

    /// <summary>
    /// Contains extension methid related to <see cref="MsioTxRouting"/>.
    /// </summary>
    public static class TxRoutingInfoExtensions
    {
        /// <summary>
        /// Converts the TX routing info to <see cref="ChanRoute"/>.
        /// </summary>
        /// <param name="info">TX routing info</param>
        /// <returns>Route</returns>
        public static ChanRoute ToChanRoute(this MsioTxRouting info)
        {
            // TX routes are always typed as msio_rx_pin_master_cpu, so ChanRoute has no separate
            // TX source type. The GPIO number is narrowed to byte, which keeps only its low eight
            // bits.
            return new ChanRoute { pin_id = (byte)info.selOutputGpio, pin_type = MsioRxRoutingSourceEnum.msio_rx_pin_master_cpu };
        }
    }
}
