/*
 * Decodes the configuration bus register's low byte into I2C slave address, RMII mode, EPROM
 * interface type, boot mode and EPROM size.
 */
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    [RegDefinition(0x8000000C)]
    public class ConfigBusReg : Reg
    {
        [RegFieldDefinition(0, 3)]
        public byte I2CSlaveAddress => (byte)FieldValue("I2CSlaveAddress");

        /// <summary>
        /// A set bit maps to Off, not On; the EPROM type and boot mode bits map a set bit to
        /// Standard and Eprom.
        /// </summary>
        [RegFieldDefinition(3, 1)]
        public RMIIMode RMIIMode => FieldValue("RMIIMode") > 0 ? RMIIMode.Off : RMIIMode.On;

        [RegFieldDefinition(4, 1)]
        public EpromInterfaceType EpromType => FieldValue("EpromType") > 0 ? EpromInterfaceType.Standard : EpromInterfaceType.TinyEprom;

        [RegFieldDefinition(5, 1)]
        public BootMode BootMode => FieldValue("BootMode") > 0 ? BootMode.Eprom : BootMode.Hdmi;

        [RegFieldDefinition(6, 2)]
        public uint EpromSize
        {
            get
            {
                // Bits 6-7: value 1 gives 65536 bytes, and every other value gives 131072.
                switch (FieldValue("EpromSize"))
                {
                    case 1: return 64 * 1024;
                    case 2: return 128 * 1024;
                    default: return 128 * 1024;  // Both 0 and 3 are 128KByte. See RM, Register 00h ConfigBus
                }
            }
        }
    }
}
