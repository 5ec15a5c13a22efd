/*
 * Translates full register addresses from RegAddresses into 16-bit offsets for the four channel
 * copies of each register, and picks one copy by port. Every member passes a RegAddresses value
 * through Map, which strips a fixed base. Resolve then selects among four such offsets for a given
 * APhyPortEnum. The groups from LINKGEAR to BIST_RATE are get-only properties that recompute on
 * each read. The PER and BER threshold groups are static fields computed once, when the class is
 * first initialized.
 */
using System;
using Privito.Regs;
using Privito.Regs.Protocol.APhy;
using Privito.Communication.APhy;

namespace Privito.Discovering.Regs
{
    public static class AcmdRegAddresses
    {
        /// <summary>
        /// Each group lists CH0 to CH3 in that order, which matches the parameter order of Resolve,
        /// so a whole group can be passed to Resolve as it stands.
        /// </summary>
        public static ushort CH0_LINKGEAR_VA70XX => Map(RegAddresses.CH0_LINKGEAR_VA70XX);
        public static ushort CH1_LINKGEAR_VA70XX => Map(RegAddresses.CH1_LINKGEAR_VA70XX);
        public static ushort CH2_LINKGEAR_VA70XX => Map(RegAddresses.CH2_LINKGEAR_VA70XX);
        public static ushort CH3_LINKGEAR_VA70XX => Map(RegAddresses.CH3_LINKGEAR_VA70XX);

        public static ushort CH0_LINKSTATUS_VA70XX => Map(RegAddresses.CH0_LINKSTATUS_VA70XX);
        public static ushort CH1_LINKSTATUS_VA70XX => Map(RegAddresses.CH1_LINKSTATUS_VA70XX);
        public static ushort CH2_LINKSTATUS_VA70XX => Map(RegAddresses.CH2_LINKSTATUS_VA70XX);
        public static ushort CH3_LINKSTATUS_VA70XX => Map(RegAddresses.CH3_LINKSTATUS_VA70XX);

        public static ushort CH0_LINKQUALITY_VA70XX => Map(RegAddresses.CH0_LINKQUALITY_VA70XX);
        public static ushort CH1_LINKQUALITY_VA70XX => Map(RegAddresses.CH1_LINKQUALITY_VA70XX);
        public static ushort CH2_LINKQUALITY_VA70XX => Map(RegAddresses.CH2_LINKQUALITY_VA70XX);
        public static ushort CH3_LINKQUALITY_VA70XX => Map(RegAddresses.CH3_LINKQUALITY_VA70XX);

        public static ushort CH0_BIST_CTRL_VA70XX => Map(RegAddresses.CH0_BIST_CTRL_VA70XX);
        public static ushort CH1_BIST_CTRL_VA70XX => Map(RegAddresses.CH1_BIST_CTRL_VA70XX);
        public static ushort CH2_BIST_CTRL_VA70XX => Map(RegAddresses.CH2_BIST_CTRL_VA70XX);
        public static ushort CH3_BIST_CTRL_VA70XX => Map(RegAddresses.CH3_BIST_CTRL_VA70XX);

        public static ushort CH0_BIST_EXT_CTRL_VA70XX => Map(RegAddresses.CH0_BIST_EXT_CTRL_VA70XX);
        public static ushort CH1_BIST_EXT_CTRL_VA70XX => Map(RegAddresses.CH1_BIST_EXT_CTRL_VA70XX);
        public static ushort CH2_BIST_EXT_CTRL_VA70XX => Map(RegAddresses.CH2_BIST_EXT_CTRL_VA70XX);
        public static ushort CH3_BIST_EXT_CTRL_VA70XX => Map(RegAddresses.CH3_BIST_EXT_CTRL_VA70XX);

        public static ushort CH0_BIST_CTRL2_VA70XX => Map(RegAddresses.CH0_BIST_CTRL2_VA70XX);
        public static ushort CH1_BIST_CTRL2_VA70XX => Map(RegAddresses.CH1_BIST_CTRL2_VA70XX);
        public static ushort CH2_BIST_CTRL2_VA70XX => Map(RegAddresses.CH2_BIST_CTRL2_VA70XX);
        public static ushort CH3_BIST_CTRL2_VA70XX => Map(RegAddresses.CH3_BIST_CTRL2_VA70XX);

        public static ushort CH0_BIST_RATE_VA70XX => Map(RegAddresses.CH0_BIST_RATE_VA70XX);
        public static ushort CH1_BIST_RATE_VA70XX => Map(RegAddresses.CH1_BIST_RATE_VA70XX);
        public static ushort CH2_BIST_RATE_VA70XX => Map(RegAddresses.CH2_BIST_RATE_VA70XX);
        public static ushort CH3_BIST_RATE_VA70XX => Map(RegAddresses.CH3_BIST_RATE_VA70XX);

        /// <summary>
        /// Unlike the properties above, these use '=' and are public mutable fields. The value is
        /// fixed at type initialization, and any assignment elsewhere changes what every later
        /// reader sees.
        /// </summary>
        public static ushort CH0_BIST_PER_PKT_THR_L_VA70XX = Map(RegAddresses.CH0_BIST_PER_PKT_THR_L_VA70XX);
        public static ushort CH1_BIST_PER_PKT_THR_L_VA70XX = Map(RegAddresses.CH1_BIST_PER_PKT_THR_L_VA70XX);
        public static ushort CH2_BIST_PER_PKT_THR_L_VA70XX = Map(RegAddresses.CH2_BIST_PER_PKT_THR_L_VA70XX);
        public static ushort CH3_BIST_PER_PKT_THR_L_VA70XX = Map(RegAddresses.CH3_BIST_PER_PKT_THR_L_VA70XX);

        public static ushort CH0_BIST_PER_PKT_THR_H_VA70XX = Map(RegAddresses.CH0_BIST_PER_PKT_THR_H_VA70XX);
        public static ushort CH1_BIST_PER_PKT_THR_H_VA70XX = Map(RegAddresses.CH1_BIST_PER_PKT_THR_H_VA70XX);
        public static ushort CH2_BIST_PER_PKT_THR_H_VA70XX = Map(RegAddresses.CH2_BIST_PER_PKT_THR_H_VA70XX);
        public static ushort CH3_BIST_PER_PKT_THR_H_VA70XX = Map(RegAddresses.CH3_BIST_PER_PKT_THR_H_VA70XX);

        public static ushort CH0_BIST_BER_PKT_THR_L_VA70XX = Map(RegAddresses.CH0_BIST_BER_PKT_THR_L_VA70XX);
        public static ushort CH1_BIST_BER_PKT_THR_L_VA70XX = Map(RegAddresses.CH1_BIST_BER_PKT_THR_L_VA70XX);
        public static ushort CH2_BIST_BER_PKT_THR_L_VA70XX = Map(RegAddresses.CH2_BIST_BER_PKT_THR_L_VA70XX);
        public static ushort CH3_BIST_BER_PKT_THR_L_VA70XX = Map(RegAddresses.CH3_BIST_BER_PKT_THR_L_VA70XX);

        public static ushort CH0_BIST_BER_PKT_THR_H_VA70XX = Map(RegAddresses.CH0_BIST_BER_PKT_THR_H_VA70XX);
        public static ushort CH1_BIST_BER_PKT_THR_H_VA70XX = Map(RegAddresses.CH1_BIST_BER_PKT_THR_H_VA70XX);
        public static ushort CH2_BIST_BER_PKT_THR_H_VA70XX = Map(RegAddresses.CH2_BIST_BER_PKT_THR_H_VA70XX);
        public static ushort CH3_BIST_BER_PKT_THR_H_VA70XX = Map(RegAddresses.CH3_BIST_BER_PKT_THR_H_VA70XX);

        /// <summary>
        /// Subtracts the base 0x90050000 from the enum's numeric value and keeps the low 16 bits,
        /// so 0x90050124 becomes 0x0124. An address outside base to base+0xFFFF is not rejected:
        /// the unsigned difference wraps and only its low 16 bits survive, so 0x90060124 would also
        /// give 0x0124.
        /// </summary>
        private static ushort Map(RegAddresses address)
        {
            return (ushort)((uint)address - 0x90050000);
        }

        /// <summary>
        /// Returns the argument whose position matches the port, from Port0 giving address0 up to
        /// Port3 giving address3. Any other enum value, including one cast from an out-of-range
        /// integer, throws a plain Exception that names the port.
        /// </summary>
        public static ushort Resolve(APhyPortEnum portId, ushort address0, ushort address1, ushort address2, ushort address3)
        {
            switch (portId)
            {
                case APhyPortEnum.Port0:
                    return address0;
                case APhyPortEnum.Port1:
                    return address1;
                case APhyPortEnum.Port2:
                    return address2;
                case APhyPortEnum.Port3:
                    return address3;
                default:
                    throw new Exception($"Invalid {nameof(APhyPortEnum)}: {portId}.");
            }
        }
    }
}
