using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Privito.Common;
using Privito.Common.Platform;

namespace Privito.Communication.Serial
{
    /// <summary>
    /// Basic info about serial port
    /// </summary>
    public class SerialPortInfo
    {
        /// <summary>
        /// Name of port
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of port
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Abstraction of serial port avalible on differenet platforms.
    /// </summary>
    public abstract class SerialPort
    {
        /// <summary>
        /// Open port
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Close port
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Get or set Baudrate of port
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// Write data to port
        /// </summary>
        protected abstract void Write(byte[] data);

        /// <summary>
        /// Read data from port
        /// </summary>
        protected abstract byte[] Read(int? bytesToReadOptional);

        /// <summary>
        /// Check last sending was failed
        /// </summary>
        private bool _lastSendFailed;

        /// <summary>
        /// Send data to port
        /// </summary>
        public void Send(byte[] data)
        {
            // After a failed write the port is reopened before trying again, because the handle
            // can stay valid while the device behind it is gone. If Open throws here the flag
            // stays set, so the next Send retries the reopen.
            if (_lastSendFailed)
            {
                // Could be that USB converter was turned off but handle remains valid
                // Check and try to restore it
                Close();
                Open();
            }

            // Write request to the serial port
            try
            {
                // The flag is cleared only after a complete write; any exception from Write sets
                // it and is rethrown unchanged.
                Write(data);
                _lastSendFailed = false;
            }
            catch
            {
                _lastSendFailed = true;
                throw;
            }
        }

        /// <summary>
        /// Receive data from port
        /// </summary>
        public byte[] Receive(int? bytesToReadOptional)
        {
            // Read response from port
            return Read(bytesToReadOptional);
        }

        /// <summary>
        /// Create instance of serial port
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static SerialPort Create(string name)
        {
            // Platform is chosen at call time; other platforms throw
            // PlatformNotSupportedException.
            if (PlatformInfo.IsWin)
            {
                return new SerialPortWindows(name);
            }
            if (PlatformInfo.IsLinux)
            {
                return new SerialPortLinux(name);
            }
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Get info about all available serial ports
        /// </summary>
        /// <returns></returns>
        public static List<SerialPortInfo> GetPortsInfo()
        {
            if (PlatformInfo.IsWin)
            {
                return SerialPortWindows.GetPortsInfo();
            }
            if (PlatformInfo.IsLinux)
            {
                return SerialPortLinux.GetPortsInfo();
            }
            throw new PlatformNotSupportedException();
        }
    }
}
