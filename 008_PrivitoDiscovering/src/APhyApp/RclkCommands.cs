/*
 * Wraps the RCLK host commands that enable clock input, output and PLL, reset the output logic,
 * and read PLL lock, timestamps, FIFO deviation and clock status. Setter commands chain their
 * parameterless constructor to the main one with DISABLE, so a default instance already holds a
 * disable payload. Readers call CheckIsValid before decoding Data. RclkStatusReadingCommand picks
 * both its response size and its field layout from the app's chip family, so those two branches
 * must stay in step.
 */
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using System;
using Privito.Abstractions;

namespace Privito.Discovering.APhyApp
{
    public class RclkSetInputStateCommand : APhyAppCommand
    {
        /// <summary>
        /// Chains to the main constructor, so the payload is port 0 and DISABLE.
        /// </summary>
        public RclkSetInputStateCommand()
            : this(0, EnDisStateEnum.DISABLE)
        {
        }

        public RclkSetInputStateCommand(byte phyPort, EnDisStateEnum state)
            : base(HostCmdEnum.RCLK_SET_INPUT_STATE, 0)
        {
            Init(phyPort, state);
        }

        public void Init(byte phyPort, EnDisStateEnum state)
        {
            Parameter = new byte[] { phyPort, (byte)state };
        }
    }

    public class RclkSetOutputStateCommand : APhyAppCommand
    {
        public RclkSetOutputStateCommand()
            : this(EnDisStateEnum.DISABLE)
        {
        }

        public RclkSetOutputStateCommand(EnDisStateEnum state)
            : base(HostCmdEnum.RCLK_SET_OUTPUT_STATE, 0)
        {
            Init(state);
        }

        public void Init(EnDisStateEnum state)
        {
            Parameter = new byte[] { (byte)state };
        }
    }

    public class RclkGetPllLockStateCommand : APhyAppCommand
    {
        public RclkGetPllLockStateCommand()
            : base(HostCmdEnum.RCLK_GET_PLL_LOCK_STATE, 1)
        {
        }

        public RclkStatusEnum Status
        {
            get
            {
                CheckIsValid();
                return (RclkStatusEnum)Data[0];
            }
        }
    }

    public class RclkResetOutputLogicCommand : APhyAppCommand
    {
        public RclkResetOutputLogicCommand()
            : base(HostCmdEnum.RCLK_RESET_OUT_LOGIC, 0)
        {
        }
    }

    public class RclkStatusReadingCommand : APhyAppCommand
    {
        public RclkStatusReadingCommand()
            : base(HostCmdEnum.RCLK_STATUS_READING)
        { }
        public RclkStatusReadingCommand(APhyPortEnum phyPort, byte clockId)
            : base(HostCmdEnum.RCLK_STATUS_READING)
        {
            Init(phyPort, clockId);
        }

        public void Init(APhyPortEnum phyPort, byte clockId)
        {
            // Payload: port enum byte, then clockId.
            Parameter = new byte[] { (byte)phyPort, clockId };
        }

        /// <summary>
        /// VS6705 returns two uint32 values (8 bytes). VS5520 returns 1+1+2+4+4+4 = 16 bytes. Any
        /// other family throws NotSupportedException.
        /// </summary>
        protected override ushort DefaultSize
        {
            get
            {
                if (App.Family.In(ChipFamily.VS6705))
                    return 8;
                else if (App.Family.In(ChipFamily.VS5520))
                    return 16;
                else
                    throw new NotSupportedException();
            }
        }

        public RclkStatusInfo Info
        {
            get
            {
                CheckIsValid();

                ByteReader bytes = new ByteReader(Data);
                RclkStatusInfo res = new RclkStatusInfo();


                // Field order matches DefaultSize: VS6705 reads only the two timestamps, while
                // VS5520 adds the miss count, alType, last MN data and max delta. For another
                // family no field is read and res is returned as constructed.
                if (App.Family.In(ChipFamily.VS6705))
                {

                    res.localTimeStamp = bytes.ReadUInt32();
                    res.deltaTimeStamp = bytes.ReadUInt32();
                }
                else if (App.Family.In(ChipFamily.VS5520))
                {
                    res.missPktNum = bytes.ReadByte();
                    res.alType = bytes.ReadByte();
                    res.lastMNdata = bytes.ReadUInt16();
                    res.localTimeStamp = bytes.ReadUInt32();
                    res.deltaTimeStamp = bytes.ReadUInt32();
                    res.maxDeltaTimeStamp = bytes.ReadUInt32();
                }
                return res;
            }
        }
    }

    public class RclkGetFirstDeltaTimestampCommand : APhyAppCommand
    {
        public RclkGetFirstDeltaTimestampCommand()
            : base(HostCmdEnum.RCLK_GET_FIRST_DELTA_TIMESTAMP, 4)
        {
        }

        public uint Timestamp
        {
            get
            {
                CheckIsValid();

                // Decodes the four-byte response as one uint32 through ByteConverter.
                return ByteConverter.ToUInt32(Data);
            }
        }
    }

    public class RclkGetClearMaxTimestampCommand : APhyAppCommand
    {
        /// <summary>
        /// Expects no response bytes and exposes no accessor, so nothing is decoded here.
        /// </summary>
        public RclkGetClearMaxTimestampCommand()
            : base(HostCmdEnum.RCLK_GET_AND_CLEAR_MAX_TIMESTAMP, 0)
        {
        }
    }

    public class RclkGetVirtualFifoDeviationCommand : APhyAppCommand
    {
        public RclkGetVirtualFifoDeviationCommand()
            : base(HostCmdEnum.RCLK_GET_VIRTUAL_FIFO_DEVIATION, 4)
        {
        }

        public uint Deviation
        {
            get
            {
                CheckIsValid();

                return ByteConverter.ToUInt32(Data);
            }
        }
    }

    public class RclkSetPllStateCommand : APhyAppCommand
    {
        public RclkSetPllStateCommand()
            : this(EnDisStateEnum.DISABLE)
        {
        }

        public RclkSetPllStateCommand(EnDisStateEnum state)
            : base(HostCmdEnum.RCLK_SET_PLL_STATE, 0)
        {
            Init(state);
        }

        public void Init(EnDisStateEnum state)
        {
            Parameter = new byte[] { (byte)state };
        }
    }
}
