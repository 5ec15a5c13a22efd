using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Privito.Common;

namespace Privito.Communication.Serial
{
    /// <summary>
    /// The implementation of the <see cref="IInterface"/> interface based on <see cref="SerialPort"/> class.
    /// </summary>
    /// <remarks>
    /// The implementation tracks whether the port was opened before and closes it after send/receive operation, if it
    /// was not opened.
    /// </remarks>
    public class UartInterface : IInterface, IDisposable
    {
        /// <summary>
        /// Pause before returning an empty array after a repeated receive failure, so a caller
        /// polling in a loop does not spin on a port that keeps failing.
        /// </summary>
        static readonly int RECEIVE_SLEEP_ON_ERROR_MS = 20;

        private readonly SerialPort _serial;
        private bool _isOpened;

        /// <summary>
        /// Only the first send or receive failure after a successful open is logged at debug level;
        /// LazyOpen sets this back to true when the port opens again.
        /// </summary>
        private bool _errorLogEnabled = true;

        public UartInterface(string name)
            : this(name, SerialPort.Create(name))
        {
        }
        
        public UartInterface(string name, SerialPort serial)
        {
            Definition = PortName.Create(name);
            Name = name;
            _serial = serial;
        }

        /// <summary>
        /// Get the current baud rate.
        /// </summary>
        public int BaudRate
        {
            get { return _serial.BaudRate; }
        }

        /// <summary>
        /// Returns the current name of the port.
        /// </summary>
        public PortName Definition { get; }

        /// <summary>
        /// Gets the interface type.
        /// </summary>
        public InterfaceType Type
        {
            get { return InterfaceType.Uart; }
        }

        /// <summary>
        /// Returns the name of the port, eg. 'COM5' or '/dev/ttyVal0'.
        /// </summary>
        public string Name { get; }

        public string Alias
        {
            get { return Name; }
        }

        /// <summary>
        /// Sends the specified byte array.
        /// </summary>
        /// <param name="data">The byte array to be sent.</param>
        /// <param name="context">Additional context for communication options.</param>
        /// <remarks>
        /// The port will be opened if it wasn't opened before.
        /// </remarks>
        public void Send(byte[] data, TransportContext context)
        {
            try
            {
                // Opening happens on every call, so a rate change in the context closes the port
                // and reopens it at the new speed before the bytes go out.
                LazyOpen(context);
                _serial.Send(data);
                Logs.Get(Name).Trace(() => String.Format("Sent >>>> Data: {0}, Length: {1}", HexString.ToHex(data, " "), data.Length));
            }
            catch (Exception ex)
            {
                if (_errorLogEnabled)
                {
                    Logs.Get(Name).Debug("Failed to send data to port " + Name + " (" + BitConverter.ToString(data) + "). Reason: '" + ex.Message + "'. Stacktrace: " + ex.StackTrace);
                    _errorLogEnabled = false;
                }
                // The exception is rethrown after logging, so Send callers always see the failure,
                // unlike Receive, which swallows it.
                throw;
            }
        }

        /// <summary>
        /// Receive to the available receive buffer.
        /// </summary>
        /// <param name="context">Expected response length</param>
        /// <returns>Returns the data in the byte array. Returns empty array, if timeout expired.</returns>
        public byte[] Receive(TransportContext context)
        {
            try
            {
                LazyOpen(context);
                // ExpectedResponseLength is passed through as it stands; a null length is not
                // replaced here.
                byte[] data = _serial.Receive(context.Options.ExpectedResponseLength);
                if (data != null && data.Length > 0)
                {
                    Logs.Get(Name).Trace(() => String.Format("Received <<<< Data: {0}, Length: {1}", HexString.ToHex(data, " "), data.Length));
                }
                return data;
            }
            catch (Exception ex)
            {
                if (_errorLogEnabled)
                {
                    Logs.Get(Name).Debug("Failed to receive data from " + Name + ". Reason: '" + ex.Message + "'. Stacktrace: " + ex.StackTrace);
                    _errorLogEnabled = false;
                }
                else
                {
                    Thread.Sleep(RECEIVE_SLEEP_ON_ERROR_MS);
                }
            }
            // Any failure, including a missing Rate option, ends up here as an empty array, which
            // callers cannot tell apart from a timeout.
            return new byte[] { };
        }

        /// <summary>
        /// Closes this port if it was opened by this interface.
        /// </summary>
        public void Close()
        {
            // Only a port this instance opened is closed, so Close and Dispose can be called
            // repeatedly or before any open.
            if (_isOpened)
            {
                _serial.Close();
                _isOpened = false;
                Logs.Get(Name).Debug("Port '" + Name + "' closed");
            }
        }

        private void LazyOpen(TransportContext context)
        {
            // A context without a rate throws before the port is touched; in Receive that
            // exception is caught and turned into an empty result.
            int rate = context.Options.Rate ?? throw new Exception("TransportContext Rate option is not set.");
            SetBaudRate(rate);
            if (_isOpened == false)
            {
                _serial.Open();
                _isOpened = true;
                _errorLogEnabled = true;
                Logs.Get(Name).Debug("Port '" + Name + "' opened");
            }
        }

        /// <summary>
        /// Changes baudrate to new value.
        /// </summary>
        /// <param name="rate">New value for the baudrate.</param>
        /// <remarks>
        /// The port will be closed before changing the rate and then will be opened on sending or receiving next bytes.
        /// </remarks>
        public void SetBaudRate(int rate)
        {
            // An unchanged rate is a no-op, so calling this on every send does not reopen the
            // port.
            if (_serial.BaudRate != rate)
            {
                Logs.Get(Name).Debug(String.Format("Baudrate of {0} will be changed from {1} to {2}", Name, _serial.BaudRate, rate));
                // The port is closed before the rate is set, and the next LazyOpen reopens it at
                // the new speed.
                Close();
                _serial.BaudRate = rate;
            }
        }

        public void Dispose()
        {
            Close();
        }
        
        private static readonly string[] blacklist = new[] { "Mobile", "Broadband" };

        /// <summary>
        /// Get the list of all available serial port names excluding blacklisted.
        /// </summary>
        /// <returns>Array of serial port names.</returns>
        public static string[] GetAvailableNames()
        {
            // Ports whose description contains any blacklisted word are left out; the match is
            // ordinal and case-sensitive, so "mobile" in lower case is kept.
            return SerialPort.GetPortsInfo().Where(port =>
            {
                Logs.Default.Debug(() => String.Format("Checking port compatibility '{0}' Description='{1}':", port.Name, port.Description));
                bool compatible = !blacklist.Any(blackword =>
                {
                    bool hasProblem = port.Description.Contains(blackword);
                    if (hasProblem)
                        Logs.Default.Debug(() => String.Format("  description contains '{0}'", blackword));
                    return hasProblem;
                });
                Logs.Default.Debug(() => String.Format("  - {0}", compatible ? "compatible" : "not compatible, will be excluded from device discovery"));
                return compatible;
            }).Select(x => x.Name).ToArray();
        }
    }
}
