/*
 * Implements the serial port on Windows through Win32 calls made via WinApiWrapper. Open opens the
 * COM device for exclusive synchronous access, then ConfigureSerialPort sets the event mask, the
 * DCB line settings and the timeouts, and Open closes the port and throws if any step fails. Read
 * and Write call ReadFile and WriteFile on the stored handle, and Close resets it to IntPtr.Zero.
 * GetPortsInfo builds the port list from the SERIALCOMM registry key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Privito.Communication.Platform;
using Privito.Communication.Utils;
using Microsoft.Win32;
using Privito.Common;

namespace Privito.Communication.Serial
{
    /// <summary>
    /// Serial port implementation for Windows platform
    /// </summary>
    internal class SerialPortWindows : SerialPort
    {
        /// <summary>
        /// The byte values are what ConfigureSerialPort writes into the DCB Parity field.
        /// </summary>
        private enum UartParity : byte
        {
            None = 0,
            Odd = 0x01,
            Even = 0x02,
            Mark = 0x03,
            Space = 0x04
        }
        /// <summary>
        /// The byte values are what ConfigureSerialPort writes into the DCB StopBits field.
        /// </summary>
        private enum UartStopBit : byte
        {
            One = 0,
            OnePointFive = 0x01,
            Two = 0x02,
            None = 0x03
        }

        /// <summary>
        /// Instance of serial port
        /// </summary>
        private readonly string _portName;
        /// <summary>
        /// IntPtr.Zero means no open port; Open sets the handle and Close resets it.
        /// </summary>
        private IntPtr _handle;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portName"></param>
        public SerialPortWindows(string portName)
        {
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("Incorrect Port Name");
            }
            _portName = portName;
            _handle = IntPtr.Zero;
        }

        /// <summary>
        /// Open port
        /// </summary>
        public override void Open()
        {
            Logs.Get(_portName).Debug($"Instance {GetHashCode()} Opening {_portName} (baudrate {BaudRate})");

            // The "\\.\" prefix opens the port in the device namespace, e.g. \\.\COM3.
            // FileShare.None asks for exclusive use, so a port already held elsewhere fails here,
            // and flags 0 selects synchronous I/O, matching the null overlapped pointers passed to
            // ReadFile and WriteFile.
            _handle = WinApiWrapper.CreateFile("\\\\.\\" + _portName,
                    FileAccess.ReadWrite, // Access Mode
                        FileShare.None,   // Share Mode
                        IntPtr.Zero,
                        FileMode.Open,    // Creation Mode
                        0,                // Flags
                        IntPtr.Zero);

            if (IsHandleInvalid())
            {
                // The Win32 error code is read right after CreateFile fails and is turned into
                // readable text for the log and the SerialPortAccessException.
                var errorCode = Marshal.GetLastWin32Error();
                var errorDetails = new Win32Exception(errorCode).Message;
                var error = $"Error opening port {_portName}. CreateFile() returns {_handle}. GetLastWin32Error: {errorCode}, {errorDetails}";

                Logs.Get(_portName).Debug(error);

                throw new SerialPortAccessException(error);
            }

            Logs.Get(_portName).Debug($"Port {_portName} opened, Handle = {_handle:X}, baudrate {BaudRate}");

            if (!ConfigureSerialPort())
            {
                // The handle is closed before throwing, so a port that could not be configured is
                // not left held open.
                Close();
                var errorCode = Marshal.GetLastWin32Error();
                var errorDetails = new Win32Exception(errorCode).Message;
                var error = $"Error configuring port {_portName}. GetLastWin32Error: {errorCode}, {errorDetails}";

                Logs.Get(_portName).Debug(error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Close port
        /// </summary>
        public override void Close()
        {
            if (!IsHandleInvalid())
            {
                var closeResult = WinApiWrapper.CloseHandle(_handle);
                Logs.Get(_portName).Debug($"Port {_portName} Handle = {_handle:X} CloseHandle() returns {closeResult}");
                // Resetting to zero makes later Read and Write calls throw
                // InvalidOperationException and makes another Close do nothing.
                _handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Read data from port
        /// </summary>
        protected override byte[] Read(int? bytesToReadOptional)
        {
            if (IsHandleInvalid())
            {
                throw new InvalidOperationException("Failed to read data. Handle of port is not valid");
            }

            uint bytesToRead;
            if (bytesToReadOptional.HasValue)
            {
                // An explicit count from the caller is used as given and converted to uint.
                bytesToRead = (uint)bytesToReadOptional.Value;
            }
            else
            {
                var comStat = new WinApiWrapper.COMSTAT();
                // ClearCommError fills COMSTAT, whose cbInQue holds the bytes already waiting in
                // the driver's input queue; that becomes the read size.
                WinApiWrapper.ClearCommError(_handle, out _, out comStat);
                bytesToRead = comStat.cbInQue;
            }

            // A count of zero returns an empty array without calling ReadFile.
            if (bytesToRead > 0)
            {
                var buffer = new byte[(int)bytesToRead];
                // A result shorter than requested goes through ByteUtils.Truncate with the number
                // of bytes actually read; a full read returns the buffer as is.
                WinApiWrapper.ReadFile(_handle, buffer, (uint)buffer.Length, out var bytesActuallyRead, IntPtr.Zero);
                return bytesActuallyRead == buffer.Length
                    ? buffer
                    : ByteUtils.Truncate(buffer, (int)bytesActuallyRead);
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Write data to port
        /// </summary>
        protected override void Write(byte[] data)
        {
            if (IsHandleInvalid())
            {
                throw new InvalidOperationException("Failed to send data. Handle of port is not valid");
            }
            if (data == null)
            {
                throw new ArgumentNullException("Incorrect data to write");
            }

            uint bytesWritten = 0;
            bool writeResult = WinApiWrapper.WriteFile(_handle, data, (uint)data.Length, out bytesWritten, IntPtr.Zero);
            // A partial write counts as a failure, and the message carries the return flag, the
            // requested length and the written length.
            if (!writeResult || bytesWritten != data.Length)
            {
                throw new Exception(string.Format("WriteFile failed: retcode = {0}, bytesToWrite = {1}, actuallyWritten = {2}",
                writeResult, data.Length, bytesWritten));
            }
        }

        /// <summary>
        /// Configure serial port after open for required communication
        /// </summary>
        private bool ConfigureSerialPort()
        {
            const int EV_RXCHAR = 0x0001;
            const int EV_TXEMPTY = 0x0004;
            // The event mask covers received characters and an empty transmit buffer.
            var mask = EV_RXCHAR | EV_TXEMPTY;
            if (!WinApiWrapper.SetCommMask(_handle, mask))
            {
                return false;
            }

            var portState = new WinApiWrapper.DCB();
            // The current DCB is read first, so fields not set below keep their driver values.
            if (!WinApiWrapper.GetCommState(_handle, ref portState))
            {
                return false;
            }

            // The line is set to 8 data bits and one stop bit at the BaudRate given before Open,
            // with binary mode on and DTR control set to 1.
            portState.BaudRate = (UInt32)BaudRate;
            portState.ByteSize = 8;
            portState.fBinary = 1u;
            portState.fDtrControl = 1u;
            portState.fAbortOnError = 0u;
            portState.fTXContinueOnXoff = 0u;
            portState.fParity = 1u;
            portState.Parity  = (int)UartParity.None;
            portState.StopBits = (int)UartStopBit.One;

            if (!WinApiWrapper.SetCommState(_handle, ref portState))
            {
                return false;
            }

            // With both ReadIntervalTimeout and ReadTotalTimeoutMultiplier at MAXDWORD, ReadFile
            // returns bytes already queued at once, otherwise it waits up to 600 ms for the first
            // byte. A write may take 20 ms per byte plus 100 ms, e.g. 10 bytes allow 300 ms.
            var commTimeouts = new WinApiWrapper.COMMTIMEOUTS()
            {
                ReadIntervalTimeout = UInt32.MaxValue
                , ReadTotalTimeoutMultiplier = UInt32.MaxValue
                , ReadTotalTimeoutConstant = 600

                , WriteTotalTimeoutMultiplier = 20
                , WriteTotalTimeoutConstant = 100
            };
            // The result of SetCommTimeouts is the method's result, so a timeout failure also
            // makes Open close the port and throw.
            return WinApiWrapper.SetCommTimeouts(_handle, ref commTimeouts);
        }

        /// <summary>
        /// Check is handle valid
        /// </summary>
        private bool IsHandleInvalid()
        {
            var handleState = _handle.ToInt32();
            // Both 0 and -1 count as invalid, covering the value before Open and after Close as
            // well as a failed CreateFile.
            return handleState == 0 || handleState == -1;
        }

        /// <summary>
        /// Get serial port avalible on the platform
        /// </summary>
        /// <returns></returns>
        public static List<SerialPortInfo> GetPortsInfo()
        {
            var result = new List<SerialPortInfo>();

            // Each value name under this key is a driver device path and its data is the port name
            // such as "COM3"; when the key does not exist the list comes back empty.
            using (var openSubKeyResult = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM", writable: false))
            {
                var logger = Logs.Default;

                if (openSubKeyResult != null)
                {
                    logger.Debug("Enumerating serial ports:");
                    foreach (string valueName in openSubKeyResult.GetValueNames())
                    {
                        string caption = openSubKeyResult.GetValue(valueName) as string;
                        if (caption.StartsWith("COM"))
                        {
                            logger.Debug("  found serial " + caption);

                            var numStringBuilder = new StringBuilder();
                            // Only the digits right after "COM" are taken, stopping at the first
                            // non-digit, e.g. "COM12" gives "12".
                            foreach (char item in caption.Skip("COM".Length))
                            {
                                if (!Char.IsDigit(item))
                                    break;
                                numStringBuilder.Append(item);
                            }
                            // The digits are parsed as a number, so "COM03" is listed as "COM3"; a
                            // caption with no digits after "COM" is skipped.
                            if (UInt32.TryParse(numStringBuilder.ToString(), out UInt32 comIndex))
                            {
                                // The registry value name becomes the description, paired with the
                                // normalized COM name.
                                result.Add(new SerialPortInfo { Name = "COM" + comIndex.ToString(), Description = valueName });
                                logger.Debug("  caption='" + valueName + "' added as serial port " + caption);
                            }
                        }
                    }

                    logger.Debug($"{result.Count} UART ports found");
                }

            }

            return result;
        }
    }
}
