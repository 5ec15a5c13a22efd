/*
 * APhyAppEvent holds an event code and payload bytes and checks the payload length against Size.
 * APhyAppEventMessage pairs a received message with its source process and reads the event code
 * from the header's payload id.
 */
using System;
using Privito.Common;
using Privito.Communication.APhy;

namespace Privito.Communication.APhyApp
{
    public class APhyAppEvent
    {
        public Va70xxEventEnum Code { get; }
        public Byte[] Data { get; set; } = new byte[0];
        public ushort Size { get; }

        /// <summary>
        /// Size stays 0 here, so under the default fixed-size rule only empty Data is valid.
        /// </summary>
        public APhyAppEvent(Va70xxEventEnum code)
        {
            Code = code;
        }

        public APhyAppEvent(Va70xxEventEnum code, ushort size)
        {
            Code = code;
            Size = size;
        }

        public bool IsValid => ValidationError == null;

        /// <summary>
        /// Data is checked for null first, then against the size rule. Fixed-size events need
        /// Data.Length == Size, and dynamic-size events accept up to Size bytes. With Size 4, three
        /// bytes fail the fixed check but pass the dynamic one. A null result means the event is
        /// valid.
        /// </summary>
        public virtual string ValidationError
        {
            get
            {
                if (Data == null)
                    return "Data is null";

                if (IsDynamicSize && Data.Length > Size)
                    return $"Data {HexString.ToHex(Data, "-")} size {Data.Length} is greater then maximum expected {Size}";

                if (IsFixedSize && Data.Length != Size)
                    return $"Data {HexString.ToHex(Data, "-")} has size {Data.Length} but expected {Size}";

                return null;
            }
        }

        protected bool IsFixedSize => !IsDynamicSize;

        protected virtual bool IsDynamicSize => false;

        protected void CheckIsValid()
        {
            if (!IsValid)
            {
                throw new Exception($"Event data is not valid: \"{ValidationError}\".");
            }
        }
    }

    public class APhyAppEventMessage
    {
        public CyletraProcIdEnum Process { get; }
        public APhyAppMessage Message { get; }
        public Va70xxEventEnum EventId => (Va70xxEventEnum)Message.Header.PayloadId;
        public bool IsNotification => EventId == Va70xxEventEnum.VA70XX_EVENT_NOTIFICATION_RECV;
        /// <summary>
        /// Read once, when the message object is constructed, from the local clock.
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.Now;

        public APhyAppEventMessage(CyletraProcIdEnum process, APhyAppMessage message)
        {
            Process = process;
            Message = message;
        }
    }

}
