/*
 * Binds a chip family to the static link formulas, so callers pass only packet length, gear and
 * either utilization or delay. The uplink flag is derived from that family on each call.
 */
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace ValUE.Business
{
    public class APhyBistCalculations
    {
        ChipFamily _chipFamily;

        public APhyBistCalculations(ChipFamily chipFamily)
        {
            _chipFamily = chipFamily;
        }


        /// <summary>
        /// Every chip family except Privito_IP is treated as uplink.
        /// </summary>
        bool IsUplink => _chipFamily.NotIn(ChipFamily.Privito_IP);

        public double CalculatePacketDelay(int packetLength, double utilization, APhyLinkGearModeEnum gear)
        {
            return APhyBistCalculator.CalculateLinkPacketDelay(IsUplink, gear, packetLength, utilization);
        }

        /// <summary>
        /// packetDelay is an int here and is widened to double for the calculator, so fractional
        /// delays cannot pass through this wrapper.
        /// </summary>
        public double CalculateUtilization(int packetLength, int packetDelay, APhyLinkGearModeEnum gear)
        {
            return APhyBistCalculator.CalculateLinkUtilization(IsUplink, gear, packetLength, packetDelay);
        }
    }
}
