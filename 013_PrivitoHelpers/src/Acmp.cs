/*
 * Static wrappers that build an AcmpApi for a numbered bus and forward a single register read or
 * write to it. Each access is addressed by a logical byte, a physical byte and a register number.
 */
using Privito.Discovering;
using Privito.Communication;
using Privito.Communication.Acmp;

namespace Privito.Helpers
{
    public static class Acmp
    {
        /// <summary>
        /// Each call makes a fresh AcmpApi from the bus number, and nothing is kept between calls,
        /// so repeated accesses repeat the Create step.
        /// </summary>
        public static uint ReadAcmdReg(uint bus, byte logical, byte physical, ushort reg)
        {
            return AcmpApi.Create((PortName)new AcmpPortName(bus)).ReadAcmdReg(logical, physical, reg);
        }

        public static void WriteAcmdReg(uint bus, byte logical, byte physical, ushort reg, uint value)
        {
            AcmpApi.Create((PortName)new AcmpPortName(bus)).WriteAcmdReg(logical, physical, reg, value);
        }

        /// <summary>
        /// Reads a block of length bytes starting at reg. The write counterpart below takes its
        /// length from the data array instead.
        /// </summary>
        public static byte[] ReadAcmdRegsData(uint bus, byte logical, byte physical, ushort reg, uint length)
        {
            return AcmpApi.Create((PortName)new AcmpPortName(bus)).ReadAcmdRegsData(logical, physical, reg, length);
        }

        public static void WriteAcmdRegsData(uint bus, byte logical, byte physical, ushort reg, byte[] data)
        {
            AcmpApi.Create((PortName)new AcmpPortName(bus)).WriteAcmdRegsData(logical, physical, reg, data);
        }
    }
}
