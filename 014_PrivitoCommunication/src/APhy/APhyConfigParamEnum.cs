/*
 * Byte-sized identifiers for APHY configuration parameters, numbered 0 to 6; MAX_APHY_CFG_PARAM,
 * 7, equals the number of parameters before it.
 */
namespace Privito.Communication.APhy
{
    public enum APhyConfigParamEnum : byte
    {
        APHY_CFG_PARAM_NOTRAF_DELTA_RTD = 0,
        APHY_CFG_PARAM_NOTRAF_CABLE_LATENCY = 1,
        APHY_CFG_PARAM_RT_RTS_EVENT_HEALING_EN = 2,
        APHY_CFG_PARAM_RT_ALERT_ON_MISS_PKTS = 3,
        APHY_CFG_PARAM_RT_NRML_PER_PKT_THR = 4,
        APHY_CFG_PARAM_RT_SHORT_CUT_SLEEP_IND = 5,
        APHY_CFG_PARAM_RST_CABLE_TYPE = 6,
        MAX_APHY_CFG_PARAM = 7,
    }
}
