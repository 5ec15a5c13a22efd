/*
 * FuSa events whose two-byte payload holds the event type in byte 0 and the device id in byte 1.
 * The abstract base sets the expected size to 2, and both getters validate before reading. The
 * software and hardware subclasses differ only in event code.
 */
using System;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;

namespace Privito.Discovering.APhyApp
{
    public abstract class FuSaEvent : APhyAppEvent
    {
        public FuSaEvent(Va70xxEventEnum @event, byte[] data) : base(@event, 2)
        {
            Data = data;
        }

        public byte EventType
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        public Va70xxDeviceIdEnum Device
        {
            get
            {
                CheckIsValid();
                return (Va70xxDeviceIdEnum)Data[1];
            }
        }
    }

    public class FuSaSwEvent : FuSaEvent
    {
        public FuSaSwEvent() : base(Va70xxEventEnum.SwEvent, Array.Empty<byte>())
        {
        }
        
        /// <summary>
        /// Chains to the parameterless constructor first, then replaces Data only after checking
        /// that the array is exactly 2 bytes long.
        /// </summary>
        public FuSaSwEvent(byte[] data) : this()
        {
            if (data.Length != 2)
            {
                throw new Exception("Expected 2 bytes.");
            }

            Data = data;
        }
    }

    public class FuSaHwEvent : FuSaEvent
    {
        public FuSaHwEvent() : base(Va70xxEventEnum.HwEvent, Array.Empty<byte>())
        {
        }

        /// <summary>
        /// Same length rule as the software event: any array other than 2 bytes throws before Data
        /// is replaced.
        /// </summary>
        public FuSaHwEvent(byte[] data) : this()
        {
            if (data.Length != 2)
            {
                throw new Exception("Expected 2 bytes.");
            }

            Data = data;
        }
    }
}
