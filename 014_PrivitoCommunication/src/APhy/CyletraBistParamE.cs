namespace Privito.Communication.APhy;

/// <summary>
/// Parameter indices are passed to native code; TX parameters run from 0 to 16 and RX parameters
/// continue from 17.
/// </summary>
public enum CyletraBistParamE
{
    BIST_TX_PARAM_BISTQ_E = 0,              /* Cont. BIST duration in milliseconds */
    BIST_TX_PARAM_BISTP_E = 1,              /* Packets on BIST run_ENUM for both BASIC and EXTENDED */
    BIST_TX_PARAM_BISTR_E = 2,              /* RCLK Estimation running time in [Bist Ticks x 128] */
    BIST_TX_PARAM_BISTL_E = 3,              /* BIST packet length in bytes */
    BIST_TX_PARAM_BISTT_E = 4,              /* BIST test duration input for bits done CHrontel */
    /// <summary>
    /// Mode values above 1 select the behaviours listed here, not BistModeEnum.
    /// </summary>
    BIST_TX_PARAM_BIST_MODE_E = 5,          /* BIST mode input:
                                               '0' – BIST Disabled / load -> A/V data path,                          
                                               '1' – BIST Basic Mode ( -v Text),                                      
                                               '2' – Combined messages, Packets and scrambler          (verbose )     
                                               '3' – Bist Clear                                        (auto off enable)    
                                               '4' – RCLK Estimation using DIST_PKTs w/ comb. packets  (not needed)   
                                               '5' – BIST Clear and disable of Frm.ERR                 (auto off enable)    
                                               '6' – BIST and load to Audio-Video data path after diable of infinity BIST (verbose)
                                               '7' – Bist Clear and load to Audio-Video data path after diable of infinity BIST ( -v Text, auto off enable ) 
                                               '8' – PBIST PRBS MODE                                              
                                               '9' – PBIST INC MODE                                                 
                                               '10' - Start cont. Extended BIST                        for CYLETRA_CONFIG_EXTENDED_START_SYNC_DATA    
                                               '11' - Stop Extended BIST                               for CYLETRA_CONFIG_EXTENDED_STOP_SYNC_DATA    */
    BIST_TX_PARAM_BIST_PATT_E = 6,          /* (Only applicable for BIST Extended mode) */
    /// <summary>
    /// The layout of this value depends on the selected BIST mode, 8 or 9.
    /// </summary>
    BIST_TX_PARAM_BISTO_E = 7,              /* '8' – Data BIST input:
                                                0 – Idle , 
                                                1 – Gray code, 
                                                2 – Pattern I, 
                                                3 – RES – Support BER mechanism
                                                '9' - PRBS/INC BIST Mode Configuration
                                              [0 | A3:A0: Source Bits | S2:S0]
                                                0 | 0011 | 111 = PRBS MODE (ignore 0s count) valid also for Verilog TB debug                                                   
                                                0 | 0100 | 110 = INC MODE  (0s count = 16) for LFSR-VCP mode            */
    BIST_TX_PARAM_BIST_BAD_E = 8,           /* As referenced in AN3170 's Bad Gear-Cable mapping */
    /// <summary>
    /// Keep this entry even though it is unused, because later indices depend on its position.
    /// </summary>
    BIST_TX_PARAM_BISTB_E = 9,              /* Not used */
    BIST_TX_PARAM_BIST_L_MIN_E = 10,        /* Minimum packet length of CSI-2 Long-Packet */
    BIST_TX_PARAM_BIST_TS_HOST_SEL_E = 11,  /* 0 : The BIST Timestamp reflect the value of BIST IF timestamp unit. The internal BIST have limited resources and the 32 bits counter is not supported; the exact value is not extracted.
                                               1 : [VA70XX_EXTENDED_BIST_RES_HOST_SEL_TS_WITH_SYNC_VALUE] 
                                                   The timestamp value shall be the value of the sync transfer from the host (VA70XX_REG_BIST_HOST_TIMESTAMP_MSB).
                                                   BIST_ORDER[2] -> In order to check whether the timestamp is synchronized for all bist streams, the BIST can handle the following cases:
                                                   1. Sync between all bist streams – Master - SYNC_SLAVEN register shall be zero, slaves – SYNC_SLAVEN shall be the same value -> No status needs to be checked.
                                                   2. No sync at all streams – However SYNC_SLAVEN register have a non-zero value (valid only when sync is enabled)
                                                   3. Don’t care about sync – SYNC_SLAVEN shall be zero, in this case all streams going to be zero */
    BIST_TX_PARAM_BIST_ORDER_E = 12,        /* '3' – Reserved2 [2] - Set Timestamp aligned to Value on additional scheduled timestamp if the Timestamp align, For Extended BIST                                            
                                               '2' – Timestamp Align,                 Support BIST sync between Streams                                                                       
                                               '1' – Reserved1 [for TS_HOST_SEL],     Support transfer of the Timestamp Value via Host (Refer to register BIST_HOST_TIMESTAMP)                
                                               '0' – Swap Rest/Run_ENUM BIST output                                            */
    BIST_TX_PARAM_BIST_EXT_MC_E = 13,       /* MC REGION Configuration */
    /// <summary>
    /// The R_MAX and R_MIN rows list margin, hex value and decimal, for example 0x1342 = 4930.
    /// </summary>
    BIST_TX_PARAM_BIST_EXT_TS_E = 14,       /* TS REGION Configuration */
    BIST_TX_PARAM_BIST_R_MAX_E = 15,        /* You will have value for 10E-5 margin of your host BIST RCLK Estimation 
                                                   register BIST_R_MAX and BIST_R_MIN.
                                                   10% 0x1342 4930
                                                   5%  0x0F26 3878  
                                                   2%  0x0966 2406 
                                                   5%  0x07DA 2010 */
    BIST_TX_PARAM_BIST_R_MIN_E = 16,        /* 10% 0x0F4A 3914
                                                   5%  0x0B2A 2858
                                                   2%  0x06CA 1738
                                                   5%  0x055A 1370 */
    BIST_RX_PARAM_BIST_RCLK_STEP_E = 17,    
    /* RCLK Estimation equation step in ns. This value can be determined by sweeping over VA70xx transmission frequencies and check the preferable resolution. Default value 0.5 ns */
    BIST_RX_PARAM_BIST_SAMPLE_TO_E,        
    /* Sample timeout (in ms). This parameter specifies the BIST tool timeout for each frequency sample for RCLK estimation in ms. 
        For example: fixed HFVSYNC=65Hz. When all the BIST packets are arrived, each VA70xx packet takes 128 Bist ticks(For BIST_RES_FREQ_PARAM_E=1: raw_rclk/8, 8 for 12 Gbps and 128 for 3Gbps). 
        Note that the user can configure the VA70xx to skip packets during the connection with BIST_SKIP parameter. default value 10ms                                         
        Additional example: General DVBT rate: 15.2Mbps ( Effective payload). The value of BIST_SAMPLE_TO should be < (940/15.2)*((2^21-1)/8/128)/4 ~= 200ms */
    BIST_RX_PARAM_BIST_PER_THR_L_E,      
    /* BIST_tick time period tolerance (low) in %. Default value 0.2% */
    BIST_RX_PARAM_BIST_PER_THR_H_E,      
    /* BIST_tick time period tolerance (high) in %. Default value 0.2% */
    BIST_RX_PARAM_BIST_BER_THR_L_E,      
    /* BER (Bit Error Rate ) check: Good-bad-error ratio tolerance (low - value 0) in %. Default value 0.2% */
    BIST_RX_PARAM_BIST_BER_THR_H_E,      
    /* BER (Bit Error Rate ) check: Good-bad-error ratio tolerance (high - value 1) in %. Default value 0.2% */    
    BIST_RX_PARAM_BIST_BUCKET_THR_0_E,   
    /* Bucket threshold MIN (low). Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_1_E,  
    /* Bucket threshold MIN (high). Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_2_E,  
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_3_E,
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_4_E, 
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_5_E, 
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_6_E, 
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_7_E, 
    /* Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_8_E, 
    /* Bucket threshold MAX (high). Default value 0.2% */
    BIST_RX_PARAM_BIST_BUCKET_THR_9_E,

    // Parameter names of ValUE's BIST pages. Where one matches a parameter above it is that
    // parameter; the rest continue the numbering from 33.
    BIST_PARAM_PACKET_LENGTH = BIST_TX_PARAM_BISTL_E,
    BIST_PARAM_PATTERN_SELECT = BIST_TX_PARAM_BIST_PATT_E,
    BIST_PARAM_TLV_LENGTH = 33,
    BIST_PARAM_TLV_PADDING,
    BIST_PARAM_BURST_LENGTH,
    BIST_PARAM_OP_MODE,
    BIST_PARAM_N_PERIOD_PKT_BURST_Kbps,
    BIST_PARAM_N_PERIOD_PKT_BURST_Mpps,
    BIST_PARAM_PACKET_RATE,
    BIST_PARAM_DID,
    BIST_PARAM_PID,
    BIST_PARAM_SID,
    BIST_PARAM_Unknown,
    BIST_PARAM_TX_PACKET_SENT,
    BIST_PARAM_PMA_BURST_TX_LENGTH,
    BIST_PARAM_PMA_MMD_TX_LENGTH,
    BIST_PARAM_SEED_REGISTER,
    BIST_PARAM_PER_THRESHOLD_LOW,
    BIST_PARAM_PER_THRESHOLD_HIGH,
    BIST_PARAM_BER_THRESHOLD_LOW,
    BIST_PARAM_BER_THRESHOLD_HIGH,
    BIST_PARAM_RX_MIN_PACKET_SIZE,
    BIST_PARAM_RX_MAX_PACKET_SIZE,
    BIST_PARAM_RX_MIN_BURST_LENGTH,
    BIST_PARAM_RX_MAX_BURST_LENGTH,
    BIST_PARAM_RX_MIN_PREAMBLE_SIZE,
    BIST_PARAM_RX_MAX_PREAMBLE_SIZE,
    BIST_PARAM_MAX_PREAMBLE_SIZE_32_BITS_0,
    BIST_PARAM_MAX_PREAMBLE_SIZE_32_BITS_1,
    BIST_PARAM_RX_TOTAL_PACKET_COUNTER_LOW,
    BIST_PARAM_RX_TOTAL_PACKET_COUNTER_HIGH,
    BIST_PARAM_RX_TOTAL_BURST_COUNTER_LOW,
    BIST_PARAM_RX_TOTAL_BURST_COUNTER_HIGH,

    // The names the register reader (BistRegApi) stores its fields under, read back by the TX
    // and RX pages: the same parameters as the BIST_PARAM_ names they stand for.
    BIST_TX_PAYLOAD_SIZE_MIN = BIST_PARAM_PACKET_LENGTH,
    BIST_TX_PAYLOAD_SIZE_MAX = BIST_PARAM_BURST_LENGTH,
    BIST_TX_PATTERN_TYPE = BIST_PARAM_PATTERN_SELECT,
    BIST_TX_MODE = BIST_PARAM_OP_MODE,
    BIST_TX_RATE = BIST_PARAM_N_PERIOD_PKT_BURST_Mpps,
    BIST_TX_RATE_FOR_EXTEND_MODE = BIST_PARAM_N_PERIOD_PKT_BURST_Kbps,
    BIST_TX_PACKET_PERIOD_IN_BIG_TICKS = BIST_PARAM_PACKET_RATE,
    WPCB_BIST_RX_PER_PKT_L_THRESHOLD = BIST_PARAM_PER_THRESHOLD_LOW,
    WPCB_BIST_RX_PER_PKT_H_THRESHOLD = BIST_PARAM_PER_THRESHOLD_HIGH,
    WPCB_BIST_RX_BER_PKT_L_THRESHOLD = BIST_PARAM_BER_THRESHOLD_LOW,
    WPCB_BIST_RX_BER_PKT_H_THRESHOLD = BIST_PARAM_BER_THRESHOLD_HIGH,
}
