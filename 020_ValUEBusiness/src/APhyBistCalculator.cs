/*
 * Converts a target link utilization in percent into the packet delay, counted in units of four,
 * that produces it, and converts back. Both directions share one bandwidth model: uplink uses a
 * fixed bandwidth, and other links scale with the gear.
 */
using System;
using Privito.Communication.APhy;

namespace ValUE.Business
{
    public class APhyBistCalculator
    {
        public static double CalculateLinkPacketDelay(bool isUplink, APhyLinkGearModeEnum gear, int packetLength, double utilizationPercentage)
        {
            // Only exactly zero is rejected, since the ratio is a divisor below; negative values
            // and values above 100 are used as given.
            if (utilizationPercentage == 0)
                throw new InvalidOperationException("Utilization should be in range from 0 to 100.");

            double utilizationRatio = utilizationPercentage / 100.0;

            // Uplink example with length 100 at 50%: numerator 1140 and bandwidth 0.095 give
            // 1140/(0.5*0.095)=24000; subtracting ipg 120 and dividing by 4 gives 5970.
            int numerator = (IsNrz(gear) || isUplink) ? (14 + packetLength) * 10 : (18 + (4 + packetLength)) * 8;

            double denominatorBw = 0.095;
            if (!isUplink)
            {
                double deviceCodeRate = IsNrz(gear) ? 0.975 : 0.96;
                // The gear number is only needed off uplink, so an uplink accepts any gear. For
                // PAM2 the bandwidth is 4*0.96=3.84.
                denominatorBw = (1 << ToRawGearNumber(gear)) * deviceCodeRate;
            }

            int ipg = 20 + packetLength;
            return Math.Round((numerator / (utilizationRatio * denominatorBw) - ipg) / 4.0);
        }

        public static double CalculateLinkUtilization(bool isUplink, APhyLinkGearModeEnum gear, int packetLength, double packetDelay)
        {
            int numerator = (IsNrz(gear) || isUplink) ? (14 + packetLength) * 10 : (18 + (4 + packetLength)) * 8;

            double denominatorBw = 0.095;
            if (!isUplink)
            {
                double deviceCodeRate = IsNrz(gear) ? 0.975 : 0.96;
                denominatorBw = (1 << ToRawGearNumber(gear)) * deviceCodeRate;
            }

            double preambleBytesLength = isUplink ? 8 : 20;

            var denumenator = denominatorBw * ((packetDelay * 4) + packetLength + preambleBytesLength);
            // Inverse of the example above: delay 5970 gives 0.095*(23880+100+8)=2278.86, and
            // 1140/2278.86*100 rounds to 50.
            return Math.Round((numerator / denumenator) * 100);
        }

        static bool IsNrz(APhyLinkGearModeEnum gear) => gear == APhyLinkGearModeEnum.GEAR_MODE_NRZ1 || gear == APhyLinkGearModeEnum.GEAR_MODE_NRZ2;

        static int ToRawGearNumber(APhyLinkGearModeEnum gear)
        {
            switch (gear)
            {
                case APhyLinkGearModeEnum.GEAR_MODE_NRZ1: return 1;
                case APhyLinkGearModeEnum.GEAR_MODE_NRZ2: return 2;
                case APhyLinkGearModeEnum.GEAR_MODE_MR: return 1;
                case APhyLinkGearModeEnum.GEAR_MODE_PAM2: return 2;
                case APhyLinkGearModeEnum.GEAR_MODE_PAM3: return 3;
            }
            // Reached only for links that are not uplink, through the bandwidth step.
            throw new ArgumentException("Not supported gear");
        }

        public static int PacketLengthInbytes(int packetLength) { return packetLength * 2; }

        public static uint CalculateBurstLengthValue(uint value)
        {
            // A value of 3 gives 1<<4 = 16.
            return 1U<<((int)value + 1);
        }
    }
}
