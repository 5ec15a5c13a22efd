/*
 * Converts built-in self-test (BIST) packet settings into a link utilization percentage, and
 * converts a target utilization back into a packet delay. Both directions first reduce a packet to
 * its length in link tokens: the packet's bit count under the BIST PAM mode, plus a per-mode
 * header term, re-counted in the link's mode when the two modes differ. CalculatePacketDelay
 * solves the utilization formula for the delay and rounds up at each step. The delay path also
 * scales the utilization by a token-count ratio for three mode pairs. The remaining methods give
 * per-family defaults for symbol rate, clock and link PAM mode.
 */
using System;
using Privito.Abstractions;

namespace ValUE.Business.Bist
{
    public class BistCalculator
    {
        public static double CalculateUtilization(PamMode bistPam, PamMode linkPam, SymbolRate sampleRate, ClockFrequency systemClock,
            uint packetLength, uint packetDelay)
        {
            // For example, PAM1 on both sides with length 10 gives 10 plus a header of 10, which
            // is 20 tokens.
            var unitsPerLink = GetLengthInToken(bistPam, linkPam, packetLength);
            // Numerator is twice the token count times four sample periods; denominator is the
            // packet period in clock periods (two per delay unit, plus length, plus 8), and the
            // ratio is scaled to a percentage.
            var utilization = (2d * unitsPerLink) * sampleRate.ToNanoSeconds() * 4 / ((2 * packetDelay * 1.0f + packetLength + 8.0f) * systemClock.ToNanoSeconds()) * 100;

            return utilization;
        }

        public static double CalculatePacketDelay(PamMode bistPam, PamMode linkPam, uint packetLength, double utilization,
           ClockFrequency systemClock, SymbolRate sampleRate)
        {
            // Values of 100 or less pass, including zero and negatives.
            if (utilization > 100)
            {
                throw new InvalidOperationException(@"Failed to calculate Packet Delay: Utilization should be less or equal 100");
            }

            var bistUnitsPerLink = GetLengthInToken(bistPam, linkPam, packetLength);
            // Only this direction applies the correction, on a fraction (0 to 1) rather than a
            // percentage. A utilization of 0 makes this divisor zero, so ejd becomes positive
            // infinity.
            var correctedUnitPerLink = GetCorrectedUtilization(bistPam, linkPam, packetLength, utilization / 100);
            // This solves the utilization formula for 2*delay + length + 8 and halves it, rounding
            // up twice.
            var ejd = Math.Ceiling(Math.Ceiling((bistUnitsPerLink * sampleRate.ToNanoSeconds() * 4d / systemClock.ToNanoSeconds())) / correctedUnitPerLink);
            // Half of length + 8, rounded up, is subtracted to leave the delay alone; length 10
            // gives 9 and length 11 gives 10.
            var packetDelay = Math.Ceiling(((packetLength + 8) * 1d / 2));
            return ejd - packetDelay;
        }

        /// <summary>
        /// Unsupported BIST modes throw in GetBitsInPacket. Unsupported link modes fall through the
        /// switches without a default case, but GetTokenInPam then throws, so no result is returned
        /// for them.
        /// </summary>
        private static uint GetLengthInToken(PamMode bistPam, PamMode linkPam, uint bistPacketLength)
        {
            var bitsInPacket = GetBitsInPacket(bistPam, bistPacketLength);
            var pamChange = GetPamConvertion(bistPam, linkPam);
            var reminderHelper = GetReminderHelper(pamChange, linkPam, bitsInPacket);
            var reminder = GetReminder(linkPam, reminderHelper);
            var headerTokenLine = GetHeaderTokenLine(reminder, bistPam, linkPam);
            var tokenInLink = GetTokenInPam(linkPam, bitsInPacket);
            uint bistLengthInToken = 0;

            // Same mode: the configured length already counts tokens. Changed mode, e.g. PAM4 to
            // PAM3 at length 10: 80 bits, ceil(80/12) = 7 tokens, 80 % 12 = 8 leaves a partial
            // token, so the header is 11 + 1 and the total is 19.
            if (!pamChange)
            {
                bistLengthInToken = bistPacketLength + headerTokenLine;
            }
            else
            {
                bistLengthInToken = tokenInLink + headerTokenLine;
            }

            return bistLengthInToken;
        }
        /// <summary>
        /// Each case undoes the matching case in GetBitsInPacket, so a length turned into bits and
        /// back in the same mode returns that length. PAM1 takes off the 48 bits and adds back the
        /// 4 tokens.
        /// </summary>
        private static uint GetTokenInPam(PamMode linkPam, uint bitsInPacket)
        {
            double tokenInPam = 0;

            switch (linkPam)
            {
                case PamMode.Pam1:
                    tokenInPam = Math.Ceiling(((bitsInPacket * 1d) - 48) / 16) + 4;
                    break;
                case PamMode.Pam3:
                    tokenInPam = Math.Ceiling(bitsInPacket * 1d / 12);
                    break;
                case PamMode.Pam4:
                    tokenInPam = Math.Ceiling(bitsInPacket * 1d / 8);
                    break;
                default:
                    throw new InvalidOperationException(
                        $@"BistCalculations.GetTokenInPamV3:PamMode {linkPam} is not supported");
            }

            return Convert.ToUInt32(tokenInPam);
        }

        private static bool GetPamConvertion(PamMode bistPam, PamMode linkPam) => bistPam != linkPam;

        /// <summary>
        /// Headers are 10, 11 or 12 tokens for PAM1, PAM3 and PAM4. On a mode change the link mode
        /// picks the header and the partial-token flag is added; otherwise the BIST mode picks it.
        /// </summary>
        private static uint GetHeaderTokenLine(byte reminder, PamMode bistPam, PamMode linkPam)
        {
            uint HeaderTokenLine = 0;
            if (GetPamConvertion(bistPam, linkPam))
            {
                switch (linkPam)
                {
                    case PamMode.Pam1:
                        HeaderTokenLine = 10u + reminder;
                        break;
                    case PamMode.Pam3:
                        HeaderTokenLine = 11u + reminder;
                        break;
                    case PamMode.Pam4:
                        HeaderTokenLine = 12u + reminder;
                        break;
                }
            }
            else
            {
                switch (bistPam)
                {
                    case PamMode.Pam1:
                        HeaderTokenLine = 10;
                        break;
                    case PamMode.Pam3:
                        HeaderTokenLine = 11;
                        break;
                    case PamMode.Pam4:
                        HeaderTokenLine = 12;
                        break;
                }
            }

            return HeaderTokenLine;
        }
        /// <summary>
        /// PAM1 links never add a partial token.
        /// </summary>
        private static byte GetReminder(PamMode linkPam, double reminderHelper)
        {
            int reminderValue = 0;
            if (linkPam == PamMode.Pam3 || linkPam == PamMode.Pam4)
            {
                // Any bits left over after the whole link tokens make a partial token.
                reminderValue = reminderHelper > 0 ? 1 : 0;
            }

            return Convert.ToByte(reminderValue);
        }
        /// <summary>
        /// Stays 0 when the modes match or the link is PAM1, so no partial token is counted then.
        /// </summary>
        private static double GetReminderHelper(bool pamConvertion, PamMode linkPam, uint bitsInPacket)
        {
            double reminderHelper = 0;

            if (pamConvertion)
            {
                switch (linkPam)
                {
                    case PamMode.Pam3:
                        // The bits left over after the whole link tokens.
                        reminderHelper = bitsInPacket % 12;
                        break;
                    case PamMode.Pam4:
                        reminderHelper = bitsInPacket % 8;
                        break;
                }
            }

            return reminderHelper;
        }

        private static uint GetBitsInPacket(PamMode bistPam, uint bistPacketLength)
        {
            uint bitsInPacket = 0;

            // PAM1 counts 16 bits per token after the first four, which together carry 48 bits;
            // length 10 gives 6 * 16 + 48 = 144. PAM3 and PAM4 carry 12 and 8 bits per token.
            switch (bistPam)
            {
                case PamMode.Pam1:
                    bitsInPacket = ((bistPacketLength - 4) * 16) + 48;
                    break;
                case PamMode.Pam3:
                    bitsInPacket = bistPacketLength * 12;
                    break;
                case PamMode.Pam4:
                    bitsInPacket = bistPacketLength * 8;
                    break;
                default:
                    throw new InvalidOperationException(
                        $@"BistCalculations.GetLengthInToken:PamMode {bistPam} is not supported");
            }

            return bitsInPacket;
        }

        /// <summary>
        /// The utilization is scaled by the BIST-mode token count over the link-mode token count
        /// for the same packet length. This applies only to PAM3 to PAM4, PAM1 to PAM3 and PAM1 to
        /// PAM4; any other pair, including matching modes, comes back unchanged.
        /// </summary>
        private static double GetCorrectedUtilization(PamMode bistPam, PamMode linkPam, uint bistPacketLength, double utilization)
        {
            if (bistPam == PamMode.Pam3 && linkPam == PamMode.Pam4)
            {
                var bitsInPacketPam3 = GetBitsInPacket(bistPam, bistPacketLength);
                var tokenInPacketPam3 = GetTokenInPam(bistPam, bitsInPacketPam3);
                var bitsInPacketPam4 = GetBitsInPacket(linkPam, bistPacketLength);
                var tokenInPacketPam4 = GetTokenInPam(linkPam, bitsInPacketPam4);
                return utilization * tokenInPacketPam3 / tokenInPacketPam4;
            }
            else if (bistPam == PamMode.Pam1 && linkPam == PamMode.Pam3)
            {
                var bitsInPacketPam1 = GetBitsInPacket(bistPam, bistPacketLength);
                var tokenInPacketPam1 = GetTokenInPam(bistPam, bitsInPacketPam1);
                var bitsInPacketPam3 = GetBitsInPacket(linkPam, bistPacketLength);
                var tokenInPacketPam3 = GetTokenInPam(linkPam, bitsInPacketPam3);
                return utilization * tokenInPacketPam1 / tokenInPacketPam3;
            }
            else if (bistPam == PamMode.Pam1 && linkPam == PamMode.Pam4)
            {
                var bitsInPacketPam1 = GetBitsInPacket(bistPam, bistPacketLength);
                var tokenInPacketPam1 = GetTokenInPam(bistPam, bitsInPacketPam1);
                var bitsInPacketPam4 = GetBitsInPacket(linkPam, bistPacketLength);
                var tokenInPacketPam4 = GetTokenInPam(linkPam, bitsInPacketPam4);
                return utilization * tokenInPacketPam1 / tokenInPacketPam4;
            }

            return utilization;
        }

        /// <summary>
        /// Families not listed fall back to 44.1 MHz, 400 MHz and PAM1 in these three methods.
        /// </summary>
        public static SymbolRate GetDefaultSymbolRate(ChipFamily family)
        {
            switch (family)
            {
                case ChipFamily.Vs6320:
                    return SymbolRate.Mhz48;
                case ChipFamily.Vs6620:
                    return SymbolRate.Mhz24;
                default:
                    return SymbolRate.Mhz44Dot1;
            }
        }
        public static ClockFrequency GetDefaultClockFrequency(ChipFamily family)
        {
            switch (family)
            {
                case ChipFamily.Vs6320:
                case ChipFamily.Vs6620:
                    return ClockFrequency.Mhz330;
                case ChipFamily.Va7000:
                    return ClockFrequency.Mhz200;
                default:
                    return ClockFrequency.Mhz400;
            }
        }

        public static PamMode GetDefaultLinkPamMode(ChipFamily family)
        {
            switch (family)
            {
                case ChipFamily.Vs6320:
                    return PamMode.Pam3;
                case ChipFamily.Vs6620:
                    return PamMode.Pam4;
                default:
                    return PamMode.Pam1;
            }
        }
    }
}
