/*
 * Wraps the MSIO host commands that set and query keep-alive timeouts, duplication channels, RX
 * and TX routing, software register bits and timestamp checking. Setter classes build Parameter
 * from a phy or port id plus their arguments, casting enums to single bytes. Getter classes build
 * their request the same way and expose properties that first call CheckIsValid and then decode
 * Data at fixed offsets. The size each getter passes to the base constructor equals the bytes
 * those properties read, for example 8 for two uint32 timeouts. MsioGetChannelsPropertiesCommand
 * instead derives its size and readable properties from the app version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class MsioSetKeepAliveTimeOutsCommand : APhyAppCommand
    {
        public MsioSetKeepAliveTimeOutsCommand()
            : base(HostCmdEnum.MSIO_SET_KEEP_ALIVE_TIMEOUTS, 0)
        {
        }

        public MsioSetKeepAliveTimeOutsCommand(byte phyId, uint packetTimeout, uint fusaTimeout)
            : base(HostCmdEnum.MSIO_SET_KEEP_ALIVE_TIMEOUTS, 0)
        {
            Init(phyId, packetTimeout, fusaTimeout);
        }

        /// <summary>
        /// Payload is nine bytes: phyId, then packetTimeout and fusaTimeout as four ByteConverter
        /// bytes each.
        /// </summary>
        public void Init(byte phyId, uint packetTimeout, uint fusaTimeout)
        {

            var parameter = new List<byte>
            {
                phyId
            };

            parameter.AddRange(ByteConverter.GetBytes(packetTimeout));
            parameter.AddRange(ByteConverter.GetBytes(fusaTimeout));
            Parameter = parameter.ToArray();
        }

    }

    public class MsioGetKeepAliveTimeOutsCommand : APhyAppCommand
    {
        public MsioGetKeepAliveTimeOutsCommand()
            :base(HostCmdEnum.MSIO_GET_KEEP_ALIVE_TIMEOUTS, 8)
        {
        }
   
        public MsioGetKeepAliveTimeOutsCommand(byte phyId)
            : base(HostCmdEnum.MSIO_GET_KEEP_ALIVE_TIMEOUTS, 8)
        {
            Init(phyId);
        }

        public void Init(byte phyId)
        {
            Parameter = new byte[] { phyId };
        }

        /// <summary>
        /// Reads the packet timeout and then the FuSa timeout, four bytes each, the same order the
        /// setter writes them.
        /// </summary>
        public CyletraGpioKpaGetResp Timeouts
        {
            get
            {
                CheckIsValid();
                var bytes = new ByteReader(Data);
                return new CyletraGpioKpaGetResp() { kpaPacketTO = bytes.ReadUInt32(), kpaFusaTO = bytes.ReadUInt32() };
            }
        }
        
    }

    public class MsioSetDuplicationChannelCommand : APhyAppCommand
    {
        public MsioSetDuplicationChannelCommand()
            : base(HostCmdEnum.MSIO_SET_DUPLICATION_CHANNEL, 0)
        {
        }

        public MsioSetDuplicationChannelCommand(byte phyId, ushort channelBitmap, MsioDirectionEnum direction, EnDisStateEnum state)
            : base(HostCmdEnum.MSIO_SET_DUPLICATION_CHANNEL, 0)
        {
            Init(phyId, channelBitmap, direction, state);
        }

        public MsioSetDuplicationChannelCommand(byte phyId, byte gpioNumber, byte channelNumber, MsioDirectionEnum direction, EnDisStateEnum state)
            : base(HostCmdEnum.MSIO_SET_DUPLICATION_CHANNEL, 0)
        {
            Init(phyId, gpioNumber, channelNumber, direction, state);
        }

        /// <summary>
        /// Bitmap form: phyId, two bitmap bytes, direction, then state, five bytes in all. The
        /// per-GPIO overload below is also five bytes but puts the GPIO and channel numbers in the
        /// middle, so the length alone does not tell the two layouts apart.
        /// </summary>
        public void Init(byte phyId, ushort channelBitmap, MsioDirectionEnum direction, EnDisStateEnum state)
        {
            var parameter = new List<byte>
            {
                phyId
            };

            parameter.AddRange(ByteConverter.GetBytes(channelBitmap));
            parameter.Add((byte)direction);
            parameter.Add((byte)state);
            Parameter = parameter.ToArray();
        }

        public void Init(byte phyId, byte gpioNumber, byte channelNumber, MsioDirectionEnum direction, EnDisStateEnum state)
        {
            Parameter = new byte[] { phyId, gpioNumber, channelNumber, (byte)direction, (byte)state };
        }
    }

    public class MsioAlSetRxRoutingCommand : APhyAppCommand
    {
        public MsioAlSetRxRoutingCommand()
            : base(HostCmdEnum.MSIO_SET_RX_ROUTING, 0)
        {
        }

        public MsioAlSetRxRoutingCommand(byte phyId, MsioRxRouting routing)
            : base(HostCmdEnum.MSIO_SET_RX_ROUTING, 0)
        {
            Init(phyId, routing);
        }

        public void Init(byte phyId, MsioRxRouting routing)
        {
            // Payload: phyId, the source enum as one byte, the source index, then the
            // ByteConverter bytes of selChannel.
            Parameter = new List<byte> { phyId, (byte)routing.selSource, routing.sourceIndex }.Concat(ByteConverter.GetBytes(routing.selChannel)).ToArray();
        }

    }

    public class MsioAlSetTxRoutingCommand : APhyAppCommand
    {
        public MsioAlSetTxRoutingCommand()
            : base(HostCmdEnum.MSIO_SET_TX_ROUTING, 0)
        {
        }

        public MsioAlSetTxRoutingCommand(byte phyId, MsioTxRouting routing)
            : base(HostCmdEnum.MSIO_SET_TX_ROUTING, 0)
        {
            Init(phyId, routing);
        }

        public void Init(byte phyId, MsioTxRouting routing)
        {
            // Payload: phyId followed by the ByteConverter bytes of the channel source and then of
            // the output GPIO field.
            Parameter = new List<byte> { phyId }.Concat(ByteConverter.GetBytes(routing.selChannelSource))
                                                .Concat(ByteConverter.GetBytes(routing.selOutputGpio)).ToArray();

        }
    }

    public class MsioSetSwRegCommand : APhyAppCommand
    {
        public MsioSetSwRegCommand()
            : base(HostCmdEnum.MSIO_SET_SW_REG, 0)
        {
        }

        public MsioSetSwRegCommand(byte bitNum, EnDisStateEnum state)
            : base(HostCmdEnum.MSIO_SET_SW_REG, 0)
        {
            Init(bitNum, state);
        }

        public void Init(byte bitNum, EnDisStateEnum state)
        {
            Parameter = new byte[] { bitNum, (byte)state };
        }

    }

    public class MsioGetSwRegCommand : APhyAppCommand
    {
        public MsioGetSwRegCommand()
            : base(HostCmdEnum.MSIO_GET_SW_REG, 1)
        {
        }

        public MsioGetSwRegCommand(byte bitNum)
            : base(HostCmdEnum.MSIO_GET_SW_REG, 1)
        {
            Init(bitNum);
        }

        public void Init(byte bitNum)
        {
            Parameter = new byte[] { bitNum };
        }

        public EnDisStateEnum State
        {
            get
            {
                CheckIsValid();
                // The first response byte is cast straight to EnDisStateEnum with no range check.
                return (EnDisStateEnum)Data[0];
            }
        }
    }

    public class MsioGetGpioInfoCommand : APhyAppCommand
    {
        public MsioGetGpioInfoCommand()
            : base(HostCmdEnum.MSIO_GET_GPIO_INFO, 3)
        {
        }

        public MsioGetGpioInfoCommand(byte id)
            : base(HostCmdEnum.MSIO_GET_GPIO_INFO, 3)
        {
            Parameter = new byte[] { id };
        }

        public CyletraGpioInfoGetResp Config
        {
            get
            {
                CheckIsValid();
                // The three response bytes map in order to direction, hizState and selPhySource.
                return new CyletraGpioInfoGetResp() { direction = Data[0], hizState = Data[1], selPhySource = Data[2] };
            }
        }

    }

    public class MsioGetChannelsPropertiesCommand : APhyAppCommand
    {
        public MsioGetChannelsPropertiesCommand()
            : base(HostCmdEnum.MSIO_GPIO_CHANNELS_PROPERTIES_GET)
        {
        }

        public MsioGetChannelsPropertiesCommand(byte phyId)
            : base(HostCmdEnum.MSIO_GPIO_CHANNELS_PROPERTIES_GET)
        {
            Parameter = new byte[] { phyId };
        }

        /// <summary>
        /// Compares the running app version with 2.0.14; both the response size and the readable
        /// properties depend on this.
        /// </summary>
        protected bool IsAppVerGreaterOrEqual_2_0_14
        {
            get
            {
                return App.Version.IsGE(2, 0, 14);
            }
        }

        protected override bool IsAppSpecific => true;

        /// <summary>
        /// Before 2.0.14 the response holds four uint16 values (8 bytes). From 2.0.14 on it holds
        /// only the first two (4 bytes), so the duplication-channel properties have nothing to
        /// read.
        /// </summary>
        protected override ushort DefaultSize
        {
            get
            {
                ushort defaultSize = 8;

                if (IsAppVerGreaterOrEqual_2_0_14)
                {
                    defaultSize = 4;
                }

                return defaultSize;
            }
        }

        public ushort FastChannels
        {
            get
            {
                CheckIsValid();
                // Bytes 0-1 hold the fast-channel mask and bytes 2-3 the default-channel mask;
                // both exist in either response size.
                return ByteConverter.ToUInt16(Data.Take(2).ToArray());
            }
        }

        public ushort DefaultChannels
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt16(Data.Skip(2).Take(2).ToArray());
            }
        }

        public ushort RxDupChannels
        {
            get
            {
                // Bytes 4-7 exist only in the eight-byte response, so the version is checked
                // before CheckIsValid and an app at 2.0.14 or later gets
                // InvalidOperationException.
                CheckIsSupported(nameof(RxDupChannels));
                CheckIsValid();
                return ByteConverter.ToUInt16(Data.Skip(4).Take(2).ToArray());
            }
        }

        public ushort TxDupChannels
        {
            get
            {
                CheckIsSupported(nameof(TxDupChannels));
                CheckIsValid();
                return ByteConverter.ToUInt16(Data.Skip(6).Take(2).ToArray());
            }
        }

        private void CheckIsSupported(string name)
        {
            if (IsAppVerGreaterOrEqual_2_0_14)
            {
                throw new InvalidOperationException($"App Version is {App.Version}. {name} Is Not supported");
            }
        }
    }

    public class MsioGetRxRoutingTableCommand : APhyAppCommand
    {
        public MsioGetRxRoutingTableCommand()
            : base(HostCmdEnum.MSIO_GET_RX_ROUTING_TABLE, 24)
        {
        }

        public MsioGetRxRoutingTableCommand(byte phyId, ushort channelsMask)
            : base(HostCmdEnum.MSIO_GET_RX_ROUTING_TABLE, 24)
        {
            Init(phyId, channelsMask);
        }

        /// <summary>
        /// Payload: phyId then the two ByteConverter bytes of channelsMask, three bytes in all.
        /// </summary>
        public void Init(byte phyId, ushort channelsMask)
        {
            List<byte> p = new List<byte>();

            p.Add(phyId);
            p.AddRange(ByteConverter.GetBytes(channelsMask));

            Parameter = p.ToArray();
        }
        public List<(bool selEnableRoutChan, MsioRxRouting)> Routes
        {
            get
            {
                CheckIsValid();

                List<(bool selEnableRoutChan, MsioRxRouting)> results =
                    new List<(bool selEnableRoutChan, MsioRxRouting)>();
                ByteReader bytes = new ByteReader(Data);

                // The 24-byte response is three consecutive 8-byte arrays: per-channel enable
                // flags, source enums and source indexes.
                var routChanEnArr = bytes.ReadBytes(8);
                var selSourceArr = bytes.ReadBytes(8);
                var sourceIndexArr = bytes.ReadBytes(8);

                // Combines the arrays by channel index, so route n uses byte n of each array. For
                // example, bytes 3, 11 and 19 form channel 3. Any nonzero enable byte becomes
                // true.
                for (ushort selChannel = 0; selChannel < 8; selChannel++)
                {
                    results.Add((Convert.ToBoolean(routChanEnArr[selChannel]), new MsioRxRouting()
                    {
                        selSource = (MsioRxRoutingSourceEnum)selSourceArr[selChannel],
                        sourceIndex = sourceIndexArr[selChannel],
                        selChannel = selChannel
                    }));
                }

                return results;
            }
        }

    }

    public class MsioGetTxRoutingTableCommand : APhyAppCommand
    {
        public MsioGetTxRoutingTableCommand()
            : base(HostCmdEnum.MSIO_GET_TX_ROUTING_TABLE, 36)
        {
        }

        /// <summary>
        /// Assigns no Parameter and returns the three 12-byte arrays (36 bytes) raw, without
        /// decoding each entry.
        /// </summary>
        public cyletraMsioTxRoutingTable Routes
        {
            get
            {
                CheckIsValid();

                cyletraMsioTxRoutingTable results = new cyletraMsioTxRoutingTable();
                ByteReader bytes = new ByteReader(Data);

                // Arrays are read in response order: routed flags, source phys, then source
                // channels.
                results.isRoutedGpioArr = bytes.ReadBytes(12).ToArray();
                results.sourcePhyArr = bytes.ReadBytes(12).ToArray();
                results.sourceChannelArr = bytes.ReadBytes(12).ToArray();

                return results;
            }
        }

    }

    public class MsioSetTsCheckStateCommand : APhyAppCommand
    {
        public MsioSetTsCheckStateCommand()
            : base(HostCmdEnum.MSIO_SET_TS_CHECK_STATE, 0)
        {
        }

        public MsioSetTsCheckStateCommand(APhyPortEnum port, EnDisStateEnum state)
            : base(HostCmdEnum.MSIO_SET_TS_CHECK_STATE, 0)
        {
            Init(port, state);
        }

        public void Init(APhyPortEnum port, EnDisStateEnum state)
        {
            // Payload: port enum byte, then state byte.
            Parameter = new byte[] { (byte)port, (byte)state };
        }
    }
}
