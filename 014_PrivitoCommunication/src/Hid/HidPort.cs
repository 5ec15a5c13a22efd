/*
 * Declares the HID error types and an abstract port whose static factory and enumeration helpers
 * pick the Windows implementation and throw PlatformNotSupportedException on any other platform.
 * Callers create a port through Create, open it, then write and read raw report bytes.
 * GetPortsInfo can activate USB hubs before listing devices.
 */
namespace Privito.Communication.Hid
{
    using System;
    using System.Collections.Generic;
    using Privito.Common.Platform;

    public class HidPortAccessException : Exception
    {
        public HidPortAccessException(string message) : base(message) { }
    }

    public class HidOverlappedTimeoutException : Exception
    {
        public HidOverlappedTimeoutException(string message) : base(message) { }
        public HidOverlappedTimeoutException(string message, Exception inner) : base(message, inner) { }
    }

    public class HidTransportException : TransportException
    {
        public uint LastError { get; }

        /// <summary>
        /// The message always ends with the numeric LastError value, which also stays available
        /// through the LastError property.
        /// </summary>
        public HidTransportException(string message,
            uint lastError) : base(
                string.Format("{0} LastError = {1}.", message, lastError))
        {
            LastError = lastError;
        }
    }

    public abstract class HidPort
    {
        public bool IsFullSpeed { get; protected set; }

        /// <summary>
        /// Read from CommunicationOptions on every access, so a change to those options is seen by
        /// the next access.
        /// </summary>
        protected static ushort PRIVITO_VID { get { return CommunicationOptions.HidVid; } }

        protected static ushort PRIVITO_PID { get { return CommunicationOptions.HidPid; } }

        public class HidPortInfo
        {
            public HidPortInfo(string name, string nativeName, string description)
            {
                Name = name;
                NativeName = nativeName;
                Description = description;
            }

            public string Name { get; }

            public string NativeName { get; }

            public string Description { get; }
        }

        public static HidPort Create(HidPortName name)
        {
            if (PlatformInfo.IsWin)
            {
                return new HidPortWindows(name);
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }

        public static void ActivateUsbHubs()
        {
            if (PlatformInfo.IsWin)
            {
                HidPortWindows.ActivateUsbHubs();
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }

        public static List<HidPortInfo> GetPortsInfo(bool activate)
        {
            // Activation runs before the platform check, so on a non-Windows platform the
            // exception comes from ActivateUsbHubs.
            if (activate)
            {
                ActivateUsbHubs();
            }

            if (PlatformInfo.IsWin)
            {
                return HidPortWindows.GetPortsInfo();
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }

        /// <summary>
        /// HidInterface calls this before every Send and Receive, so an implementation must accept
        /// being called on a port that is already open.
        /// </summary>
        public abstract void LazyOpen();

        public abstract void Open();

        public abstract void Write(byte[] data);

        /// <summary>
        /// HidInterface passes the report size plus one and treats the first returned byte as the
        /// report ID.
        /// </summary>
        public abstract byte[] Read(int sizeToRead);

        public abstract void Close();
    }
}
