using System;

namespace Privito.Communication.Serial
{
    /// <summary>
    /// Exception is thrown in case of port is busy
    /// </summary>
    public class SerialPortAccessException : Exception
    {
        /// <summary>
        /// Thrown when open fails, for example because the port is held by another process.
        /// </summary>
        public SerialPortAccessException(string message) : base(message)
        {
        }
    }
}
