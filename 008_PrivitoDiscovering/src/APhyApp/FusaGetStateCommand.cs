/*
 * Requests and decodes the FuSa state snapshot: the constructor asks for all three state groups,
 * and each getter checks validity and decodes one field at a fixed offset into Data. The layout is
 * byte 0 for the FSM state and byte 1 for the self-check timer flag. Three uints follow at offsets
 * 2, 6 and 10, then the op-test timer flag at 14, then uints at 15, 19 and 23. The last field ends
 * at byte 27, the same number passed to the base constructor. Every getter decodes again from
 * Data, so nothing is cached between calls.
 */
using System;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class FusaGetStateCommand : APhyAppCommand
    {
        public FusaGetStateCommand() : base(HostCmdEnum.HOST_CMD_FUSA_GET_STATE, 27)
        {
            // Every request flag is set to 1, so the response carries the controller, self-check
            // and operational-test groups together.
            Init(get_ctrl_state: 1, get_SCSTate: 1, get_OPState: 1);
        }

        private void Init(byte get_ctrl_state, byte get_SCSTate, byte get_OPState)
        {
            Parameter = new byte[] { get_ctrl_state, get_SCSTate, get_OPState };
        }

        public FusaFsmStateEnum FusaFsmState
        {
            get
            {
                CheckIsValid();
                // The raw byte is cast to the enum without a range check, so an unlisted value
                // passes through as a number.
                return (FusaFsmStateEnum)Data[0];
            }
        }

        public bool SelfCheckTimerExpStatus
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[1]);
            }
        }

        public uint SelfCheckDoneStatusAtExp
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                // Skips the FSM byte and the timer flag, so the uint is read from offsets 2 to 5.
                reader.ReadBytes(2);
                return reader.ReadUInt32();
            }
        }

        public uint SelfCheckDoneMask
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                reader.ReadBytes(6);
                return reader.ReadUInt32();
            }
        }

        public uint SelfCheckFailMask
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                reader.ReadBytes(10);
                return reader.ReadUInt32();
            }
        }

        public bool OpTestlTimerExpStatus
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                // Offset 14 comes from 2 + 3 × 4, which is the position after the three self-check
                // uints.
                reader.ReadBytes(14);
                return Convert.ToBoolean(reader.ReadByte());
            }
        }

        public uint OpTimerStatusAtExp
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                reader.ReadBytes(15);
                return reader.ReadUInt32();

            }
        }

        public uint OpTestDoneMask
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                reader.ReadBytes(19);
                return reader.ReadUInt32();
            }
        }

        public uint OpTestFailMask
        {
            get
            {
                CheckIsValid();
                var reader = new ByteReader(Data);
                reader.ReadBytes(23);
                return reader.ReadUInt32();
            }
        }

        public uint ActiveAgents
        {
            get
            {
                // Any bit set in either the done or the fail mask counts as active; for example,
                // done 0b0101 and fail 0b0010 give 0b0111. Each of the two masks runs its own
                // validity check and decode.
                return OpTestDoneMask | OpTestFailMask;
            }
        }
    }
}
