/*
 * Implements the serial port on Linux through libc calls made via LinuxApiWrapper. Open opens the
 * device under /dev as a non-blocking file descriptor, then ConfigureSerialPort reads the current
 * termios settings, switches them to raw 8-bit mode, applies the baud rate and writes them back.
 * Read and Write work on the stored descriptor, and Close resets it to -1 so later reads and
 * writes throw InvalidOperationException until Open runs again. Each termios or ioctl exchange
 * goes through an unmanaged buffer that is freed in a finally block. GetPortsInfo lists candidate
 * tty devices by file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Privito.Communication.Platform;
using Privito.Communication.Utils;
using Privito.Common;

namespace Privito.Communication.Serial
{
    /// <summary>
    /// Implementation of Port access API for Linux platform
    /// </summary>
    public class SerialPortLinux : SerialPort
    {
        // open() flags
        private const int O_RDWR = 0x2;
        /// <summary>
        /// O_NOCTTY stops the opened tty from becoming the controlling terminal of this process.
        /// </summary>
        private const int O_NOCTTY = 0x100;
        /// <summary>
        /// With O_NONBLOCK a read that finds no data returns -1 with errno EAGAIN instead of
        /// waiting; Read turns that case into an empty array.
        /// </summary>
        private const int O_NONBLOCK = 0x800;

        // errno value returned by read when no data is waiting on a non-blocking handle
        private const int EAGAIN = 11;

        // termios input flags
        private const int IGNBRK = 0x1;
        private const int BRKINT = 0x2;
        private const int PARMRK = 0x8;
        private const int INPCK = 0x10;
        private const int ISTRIP = 0x20;
        private const int INLCR = 0x40;
        private const int ICRNL = 0x100;
        private const int IXON = 0x400;

        // termios local flags
        private const int ISIG = 0x1;
        /// <summary>
        /// ICANON, ECHO and the other local flags are cleared in ConfigureSerialPort, so input
        /// arrives byte by byte without line editing and nothing is echoed back to the device.
        /// </summary>
        private const int ICANON = 0x2;
        private const int ECHO = 0x8;
        private const int ECHONL = 0x40;
        private const int IEXTEN = 0x8000;

        // termios control flags
        private const int CSIZE = 0x30;
        /// <summary>
        /// CSIZE and CS8 cover the same bits (0x30), so clearing CSIZE and then OR-ing in CS8
        /// selects 8 data bits.
        /// </summary>
        private const int CS8 = 0x30;
        private const int PARENB = 0x100;

        // termios control characters
        private const int VTIME = 5;
        /// <summary>
        /// VTIME and VMIN are indexes into the c_cc array, not flag bits.
        /// </summary>
        private const int VMIN = 6;

        // ioctl request to get available bytes
        private const int FIONREAD = 0x541B;

        /// <summary>
        /// Get port sys path
        /// </summary>
        private static string DEV => "/dev/";

        /// <summary>
        /// Device handle
        /// </summary>
        private int _handle = -1;

        /// <summary>
        /// Port name
        /// </summary>
        private readonly string _portName;

        /// <summary>
        /// Port full name (path)
        /// </summary>                                
        private readonly string _fullPortName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portName"></param>
        public SerialPortLinux(string portName)
        {
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("Incorrect Port Name");
            }
            // The name is stored without a path, e.g. "ttyUSB0", which becomes "/dev/ttyUSB0" in
            // _fullPortName; this matches the names GetPortsInfo returns.
            _portName       = portName;
            _fullPortName   = DEV + _portName;
        }

        /// <summary>
        /// Open port
        /// </summary>
        public override void Open()
        {
            Logs.Get(_portName).Debug($"Instance {GetHashCode()} Opening {_portName} (baudrate {BaudRate})");

            // The descriptor is opened for both reading and writing, without becoming a
            // controlling terminal and in non-blocking mode.
            _handle = LinuxApiWrapper.open(_fullPortName, O_NOCTTY | O_RDWR | O_NONBLOCK);

            // open() returns a negative value on failure; errno is read right away for the log
            // text and the SerialPortAccessException message.
            if (IsHandleInvalid())
            {
                var errorDescription = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                var error = $"Error opening port {_portName}. open() errno {LinuxApiWrapper.errno}. Reason: {errorDescription}";

                Logs.Get(_portName).Debug(error);
                throw new SerialPortAccessException(error);
            }

            Logs.Get(_portName).Debug($"Port '{_fullPortName}' opened, Handle = {_handle}, baudrate {BaudRate}");

            // Configuration runs only after a valid handle exists, because every step in it works
            // on _handle.
            ConfigureSerialPort();
        }

        /// <summary>
        /// Close port
        /// </summary>
        public override void Close()
        {
            // A port that is already closed is skipped, so calling Close twice, or before Open,
            // does nothing.
            if (!IsHandleInvalid())
            {
                var closeResult = LinuxApiWrapper.close(_handle);
                var difs = closeResult < 0 ? ", " + LibcHelper.GetErrorInfo(LinuxApiWrapper.errno) : "";

                Logs.Get(_portName).Debug($"Port '{_fullPortName}' Handle = {_handle} close() returns {closeResult}" + difs);
                // Resetting to -1 marks the port closed, so Read and Write fail fast, and the
                // Close then Open cycle in the base Send starts from a clean state.
                _handle = -1;
            }
        }

        protected override byte[] Read(int? bytesToReadOptional)
        {
            if (IsHandleInvalid())
            {
                throw new InvalidOperationException("Failed to read data. Handle of port is not valid");
            }

            // With no explicit count, the number of bytes already waiting in the driver is asked
            // via FIONREAD; e.g. 12 waiting bytes gives a 12-byte buffer.
            var bytesToRead = bytesToReadOptional ?? GetAvailableBytesToRead(_handle, _fullPortName);

            // A count of zero returns an empty array without calling read().
            if (bytesToRead > 0)
            {
                var buffer = new byte[bytesToRead];
                unsafe
                {
                    // The buffer is pinned so the garbage collector cannot move it while native
                    // read() writes into it.
                    fixed (byte* bytesPtr = buffer)
                    {
                        var pBuffer = (IntPtr)bytesPtr;

                        var readResult = LinuxApiWrapper.read(_handle, pBuffer, bytesToRead);
                        if (readResult < 0)
                        {
                            // EAGAIN means nothing was waiting on the non-blocking handle, so the
                            // caller gets an empty array, as when zero bytes were requested.
                            if (LinuxApiWrapper.errno == EAGAIN)
                            {
                                // No data waiting yet
                                return Array.Empty<byte>();
                            }

                            // Error
                            var errorDetails = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                            throw new Exception($"Failed to read data from '{_fullPortName}'. Reason: {errorDetails}");
                        }

                        // A short read shrinks the result to the bytes actually received, e.g. 16
                        // requested and 5 read gives a 5-byte array.
                        if (readResult != buffer.Length)
                        {
                            // truncate buffer
                            // BLOCK COPY should be done due to difence in sizes of items in array (spce reservation for byte == 1, but for int == 4)
                            var destinationArray = new byte[readResult];
                            Buffer.BlockCopy(buffer, 0, destinationArray, 0, Math.Min(readResult, buffer.Length));
                            buffer = destinationArray;
                        }
                    }
                }
                return buffer;
            }

            return Array.Empty<byte>();
        }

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

            unsafe
            {
                fixed (byte* bytesPtr = data)
                {
                    var pBuffer = (IntPtr)bytesPtr;
                    var length = data.Length;

                    var writeResult = LinuxApiWrapper.write(_handle, pBuffer, length);
                    // A partial write counts as a failure too: 10 bytes requested and 7 written
                    // throws with both counts in the message.
                    if (writeResult < 0 || writeResult != length)
                    {
                        var error = string.Empty;
                        if (writeResult < 0)
                        {
                            error = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                        }
                        else
                        {
                            error = $"Expected to send bytes: {length} Actual sent bytes: {writeResult}";
                        }
                        throw new Exception($"Failed to write data to port '{_fullPortName}'. Reason: {error}");
                    }
                }
            }
        }

        /// <summary>
        /// Configure serial port
        /// </summary>
        private void ConfigureSerialPort()
        {
            // Starting from the port's current settings keeps every field this method does not
            // touch at its existing value.
            var portSettings = GetSettings(_handle, _portName);

            // configure port settings
            // Clear: Break processing, Input Stream parity checking, 8-th bit removing, Input stream mapping,
            //        Enable software flow control on output
            var byteMask = IGNBRK | BRKINT | PARMRK | INPCK | ISTRIP | INLCR | ICRNL | IXON;
            portSettings.c_iflag &= ~byteMask;
            // After this line and the one above, every input flag is zero, so no break, parity,
            // stripping, CR/LF mapping or XON handling is applied to received bytes.
            portSettings.c_iflag = 0;
            // Post-processing of Output data disabling
            portSettings.c_oflag = 0;
            // Stop 'enhanced' input processing of serial data
            var lFlags = ISIG | ICANON | ECHO | ECHONL | IEXTEN;
            // Clearing these local flags puts the line in raw mode: no signals from control
            // characters, no line buffering and no echo.
            portSettings.c_lflag &= ~lFlags;
            // Clear character Size, Parity
            var cFlags = CSIZE | PARENB;
            // Character size and parity bits are cleared first, so the following OR leaves exactly
            // 8 data bits and no parity.
            portSettings.c_cflag &= ~cFlags;
            // Set 8 bit data
            portSettings.c_cflag |= CS8;
            
            // Reading control settings (symbol amount = VMIN, symbol delay maximum = VTIME * 100ms)

            portSettings.c_cc[VMIN] = 1;
            // VMIN 1 with VTIME 0 would make a blocking read wait for at least one byte with no
            // timer; this handle was opened with O_NONBLOCK.
            portSettings.c_cc[VTIME] = 0;

            // Setting of baud rate
            SetBaudrate(ref portSettings, BaudRate, _portName);

            // Configure port
            SetSettings(_handle, portSettings, _portName);
        }

        /// <summary>
        /// Check is handle valid
        /// </summary>
        private bool IsHandleInvalid()
        {
            // -1 is the value before Open, after Close and after a failed open(); every negative
            // value counts as invalid.
            return _handle < 0;
        }

        /// <summary>
        /// Get serial port settings
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="portName"></param>
        /// <returns></returns>
        private static termios GetSettings(int handle, string portName)
        {
            var termStructure = new termios();
            // The buffer is sized from the managed termios layout, and tcgetattr fills it
            // directly; it is freed in finally even when the call fails.
            IntPtr ptrNativeSetup = Marshal.AllocHGlobal(Marshal.SizeOf(termStructure));
            try
            {

                // get actual settings from port
                int getSettingsResult = LinuxApiWrapper.tcgetattr(handle, ptrNativeSetup);
                if (getSettingsResult < 0)
                {
                    var error = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                    throw new Exception($"Failed to get 'termios' settings from port '{portName}'. Reason: {error}");
                }

                // Copying back from unmanaged memory gives a managed termios that
                // ConfigureSerialPort edits before handing it to SetSettings.
                termStructure = (termios)Marshal.PtrToStructure(ptrNativeSetup, typeof(termios));
            }
            finally
            {
                // free memory
                Marshal.FreeHGlobal(ptrNativeSetup);
            }

            return termStructure;
        }

        /// <summary>
        /// Set serial port settings
        /// </summary>
        private static void SetSettings(int handle, termios settings, string portName)
        {
            IntPtr ptrNativeSetup = Marshal.AllocHGlobal(Marshal.SizeOf(settings));
            try
            {
                // copy settings to ptr
                Marshal.StructureToPtr(settings, ptrNativeSetup, false);

                // configure attributes immediately
                const int TCSANOW = 2;
                // TCSANOW applies the new attributes at once, without waiting for pending output
                // to drain.
                int result = LinuxApiWrapper.tcsetattr(handle, TCSANOW, ptrNativeSetup);

                if (result < 0)
                {
                    var error = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                    var message = $"Error configuring port '{portName}'. Failed to set 'termios' settings. Reason: {error}";

                    Logs.Get(portName).Debug(message);
                    throw new Exception(message);
                }
            }
            finally
            {
                // free memory
                Marshal.FreeHGlobal(ptrNativeSetup);
            }
        }

        /// <summary>
        /// Set BaundRate
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="baudRate"></param>
        /// <param name="portName"></param>
        private static void SetBaudrate(ref termios settings, int baudRate, string portName)
        {
            // cfsetspeed only edits this unmanaged copy of the struct; the result comes back
            // through ref, and the port itself changes only when ConfigureSerialPort later passes
            // the struct to SetSettings.
            IntPtr ptrNativeSetup = Marshal.AllocHGlobal(Marshal.SizeOf(settings));
            try
            {
                // copy settings to ptr
                Marshal.StructureToPtr(settings, ptrNativeSetup, false);

                var result = LinuxApiWrapper.cfsetspeed(ptrNativeSetup, baudRate);
                if (result < 0)
                {
                    var error = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                    throw new Exception($"Failed to set Baudrate for port '{portName}'. Reason: {error}");
                }

                // read updated config 
                settings = (termios)Marshal.PtrToStructure(ptrNativeSetup, typeof(termios));
            }
            finally
            {
                // free memory
                Marshal.FreeHGlobal(ptrNativeSetup);
            }
        }

        private static int GetAvailableBytesToRead(int handle, string portName)
        {
            // Four bytes hold the int that ioctl FIONREAD writes: the number of bytes waiting in
            // the input queue.
            var count = Marshal.AllocHGlobal(4);
            try
            {
                int result = LinuxApiWrapper.ioctl(handle, FIONREAD, count);
                if (result < 0)
                {
                    var error = LibcHelper.GetErrorInfo(LinuxApiWrapper.errno);
                    throw new Exception($"Failed to run 'ioctl' to get available bytes to read (port - '{portName}'). Reason: {error}");
                }
                // The count is read as an int and used by Read as its buffer size when no count
                // was given.
                return (int)Marshal.PtrToStructure(count, typeof(int));

            }
            finally
            {
                // free memory
                Marshal.FreeHGlobal(count);
            }
        }

        /// <summary>
        /// Get serial port avalible on the platform
        /// </summary>
        /// <returns></returns>
        public static List<SerialPortInfo> GetPortsInfo()
        {
            var result = new List<SerialPortInfo>();

            // GetFiles returns full paths such as "/dev/ttyS0", not bare names.
            var ttyNames = System.IO.Directory.GetFiles(DEV, "tty*", SearchOption.TopDirectoryOnly);

            // Only paths containing "ttyUSB" or "ttyS" are kept, so "/dev/ttyUSB1" and
            // "/dev/ttyS0" pass while "/dev/tty1" or "/dev/ttyACM0" do not.
            var ttySp = ttyNames.Where(x => x.Contains("ttyUSB") || x.Contains("ttyS"));

            foreach (var ttyName in ttySp)
            {
                // Cutting the "/dev/" prefix gives a name such as "ttyUSB0" that can be passed
                // straight to the constructor; Linux ports get no description.
                var serialPort = new SerialPortInfo { Name = ttyName.Substring(DEV.Length), Description = string.Empty };
                result.Add(serialPort);
            }

            return result;
        }
    }
}
