/*
 * Builds the request payloads for the firmware-programming host commands. Each class passes its
 * command code and a size to APhyAppCommand, then fills the inherited Parameter bytes in its
 * constructor or in an Init method. The SPI init fills a request structure whose pin and GPIO
 * fields depend on the host platform and chip family. The backward init writes seven bytes by
 * hand. The next command carries a caller's chunk, and the end command carries a single zero byte.
 */
using System.Collections.Generic;
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering.APhyApp
{
    public class FwProgInitI2cCommand : APhyAppCommand
    {
        public FwProgInitI2cCommand()
            : base(HostCmdEnum.FW_PROG_INIT_I2C, 0)
        {
        }
    }

    public class FwProgInitSpiCommand : APhyAppCommand
    {
        public FwProgInitSpiCommand()
            : base(HostCmdEnum.FW_PROG_INIT_SPI, 0)
        {
        }

        protected override bool IsAppSpecific => true;

        /// <summary>
        /// Fills a request structure and serialises it into Parameter. rate is multiplied by 1000
        /// for speed_hz, so 10000 gives 10,000,000, and in the default unchecked context a rate
        /// above 4294967 wraps. The mode argument only decides whether the GPIO chip-select block
        /// below is filled.
        /// </summary>
        public void Init(byte bus, byte slave, uint rate, HostPlatform platform, SpiCsModeEnum mode)
        {
            AGenSt_mngFwProgInitSpiCmdReq cmd = new AGenSt_mngFwProgInitSpiCmdReq();
            cmd.bus = bus;
            cmd.slave= slave;
            cmd.speed_hz = rate*1000;
            cmd.bits_per_word = 8;
            cmd.mode = 0;
            cmd.lsb_first = 0;

            // Pin-mux data is set only for the VS680 host; for other platforms these fields are
            // not assigned here.
            if (platform == HostPlatform.VS680)
            {
                cmd.setPinmuxData = 1;
                cmd.pinmux_mosi_base = 0x243C0000;
                cmd.pinmux_mosi_off = 0x58;
                cmd.pinmux_mosi_val = 1024;
                cmd.pinmux_miso_base = 0x243C0000;
                cmd.pinmux_miso_off = 0x20;
                cmd.pinmux_miso_val = 1112;
                cmd.pinmux_sck_base = 0x243C0000;
                cmd.pinmux_sck_off = 0x40;
                cmd.pinmux_sck_val = 1024;
            
                cmd.pinmux_csn_base = 0x243C0000;
                // The chip-select pin offset follows the slave: slave 0 uses 0x10 and any other
                // slave uses 0x50.
                cmd.pinmux_csn_off = (uint)(slave == 0 ? 0x10 : 0x50);
                cmd.pinmux_csn_val = 1024;
                cmd.pinmux_cs0_base = 0;
                cmd.pinmux_cs0_off = 0;
                cmd.pinmux_cs0_val = -1;
                cmd.pinmux_cs1_base = 0;
                cmd.pinmux_cs1_off = 0;
                cmd.pinmux_cs1_val = -1;
                cmd.pinmux_cs2_base = 0;
                cmd.pinmux_cs2_off = 0;
                cmd.pinmux_cs2_val = -1;
                cmd.pinmux_cs3_base = 0;
                cmd.pinmux_cs3_off = 0;
                cmd.pinmux_cs3_val = -1;
                cmd.pinmux_rdr_base = 0;
                cmd.pinmux_rdr_off = 0;
                cmd.pinmux_rdr_val = -1;
                cmd.pinmux_it_base = 0;
                cmd.pinmux_it_off = 0;
                cmd.pinmux_it_val = -1;
            }
            // GPIO chip-select numbers are sent only for a VS5520 family app in software
            // chip-select mode, and only VS680 and MVEP hosts have a table; on any other host
            // setGpioData is not assigned here.
            if (App.Family == ChipFamily.VS5520 && mode == SpiCsModeEnum.Software)
            {
                if(platform == HostPlatform.VS680)
                {
                    cmd.setGpioData = 1;
                    cmd.gpioCS0 = 495;
                    cmd.gpioCS1 = 351;
                    cmd.gpioCS2 = 257;
                    cmd.gpioCS3 = 353;
                    cmd.gpioRDR = -1;
                    cmd.gpioIT = -1;
                }
                else if(platform == HostPlatform.MVEP)
                {
                    cmd.setGpioData = 1;
                    cmd.gpioCS0 = 7;
                    cmd.gpioCS1 = 6;
                    cmd.gpioCS2 = 19;
                    cmd.gpioCS3 = 16;
                    cmd.gpioRDR = -1;
                    cmd.gpioIT = -1;
                }
            }
            // Serialisation comes last so every field assigned above reaches the payload.
            Parameter = cmd.Serialize();
        }
        
    }


    public class FwProgInitBackwardCommand : APhyAppCommand
    {
        public FwProgInitBackwardCommand()
            : base(HostCmdEnum.FW_PROG_INIT_I2C, 0)
        {
            // Parameter holds a seven-byte I2C payload from the start; InitSpi overwrites it.
            InitI2c();
        }


        public void InitI2c()
        {
            Init(FifoIfEnum.I2C, 0, 0, 0);
        }

        public void InitSpi(byte bus, byte slave, uint rate)
        {
            Init(FifoIfEnum.SPI, rate, bus, slave);
        }

        /// <summary>
        /// Layout: protocol byte, rate as four ByteConverter bytes, bus, then slave, seven bytes in
        /// all; InitI2c passes zeros for rate, bus and slave.
        /// </summary>
        private void Init(FifoIfEnum protocol, uint rate, byte bus, byte slave)
        {
            var parameter = new List<byte>();

            parameter.Add((byte)protocol);
            parameter.AddRange(ByteConverter.GetBytes(rate));
            parameter.Add(bus);
            parameter.Add(slave);

            Parameter = parameter.ToArray();
        }
    }

    public class FwProgNextCommand : APhyAppCommand
    {
        public FwProgNextCommand()
            : base(HostCmdEnum.FW_PROG_NEXT)
        {
        }

        public FwProgNextCommand(byte[] data)
            : base(HostCmdEnum.FW_PROG_NEXT)
        {
            Init(data);
        }


        /// <summary>
        /// The chunk becomes the payload; the parameterless constructor does not assign Parameter,
        /// so this must run first.
        /// </summary>
        public void Init(byte[] data)
        {
            Parameter = data;
        }

        protected override bool IsDynamicSize => true;
    }

    public class FwProgEndCommand : APhyAppCommand
    {
        public FwProgEndCommand()
            : base(HostCmdEnum.FW_PROG_END, 0)
        {
            // The end command's payload is one zero byte.
            Parameter = new byte[1] { 0 };
        }
    }

}
