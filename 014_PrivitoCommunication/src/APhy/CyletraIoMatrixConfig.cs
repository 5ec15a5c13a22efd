using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// Mirrors C-SDK va70xx_gpio_if_dt_info struct.
    /// </summary>
    public struct va70xx_gpio_if_dt_info
    {
        /// <summary>
        /// Three bytes with no padding between them in the sequential layout.
        /// </summary>
        public byte direction;
        public byte hiz_state;
        public byte sel_phy_source;
    }

    /// <summary>
    /// Mirrors C-SDK va70xx_pwm_if_dt_info.
    /// One PWM module per pair of MSIO channels.
    /// </summary>
    public struct va70xx_pwm_if_dt_info
    {
        public byte  mode;
        /// <summary>
        /// A byte followed by a uint gets three padding bytes for four-byte alignment.
        /// </summary>
        public uint  high_ns;
        public uint  low_ns;
    }

    /// <summary>
    /// Matches C-SDK va70xx_msio_al_dt_info.
    /// </summary>
    public struct va70xx_msio_al_dt_info
    {
        /// <summary>
        /// Without MarshalAs, bool marshals as a four-byte value, and the arrays below have no
        /// fixed size, so this struct cannot be passed by value to native code unconverted.
        /// </summary>
        public bool           enableTimestamp;
        public byte           working_mode;
        public byte           n_sample_rate;
        public uint           filter_ns;
        public uint           ka_packet_gen_to;
        public uint           ka_fusa_threshold_to;
        public ushort         msio_default;
        public ushort         bypass_bmap;
        public ushort         duplication_rx;
        public ushort         duplication_tx;
        public sampling_scheme  msio_sampling_params;
        public chan_route[]   rx_matrix;
        public chan_route[]   tx_matrix;
        public va70xx_pwm_if_dt_info[] msio_local_pwm;
    }

    /// <summary>
    /// Matches C-SDK chan_route struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct chan_route
    {
        /// <summary>
        /// Enum size follows msio_matrix_type's underlying type, which sets this struct's width.
        /// </summary>
        public msio_matrix_type pin_type;
        public byte             pin_id;
    }

    /// <summary>
    /// Matches C-SDK sampling_scheme struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct sampling_scheme
    {
        public byte last_state;
        public byte sampling_rounds;
        /// <summary>
        /// Reference array without SizeConst, so it is not inlined like the fixed arrays elsewhere.
        /// </summary>
        public uint[] state_mask;
    }

    /// <summary>
    /// Pairs of MSIO channels placed under the same clock/timestamp domain.
    /// Matches C-SDK msio_al_channels_properties.
    /// </summary>
    public struct cyletraMsioChannelsProperties
    {
        /// <summary>
        /// Each ushort is a bitmap with one bit per MSIO channel.
        /// </summary>
        public ushort fastChannels;
        public ushort defaultChannelValues;
        public ushort rxDupChannels;
        public ushort txDupChannels;
    }

    public struct cyletraMsioTxRoutingTable
    {
        /// <summary>
        /// Managed-only counterpart of MsioTxRoutingTable; no fixed array sizes are declared here.
        /// </summary>
        public byte[] isRoutedGpioArr;
        public byte[] sourcePhyArr;
        public byte[] sourceChannelArr;
    }
}
