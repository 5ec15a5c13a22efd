using System;
using Privito.Communication.APhy;

namespace Privito.Communication
{
    public class TransportException : Exception
    {
        public TransportException(string message) : base(message)
        {
        }

        public TransportException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The request could not be sent or the reply could not be read.
    /// </summary>
    public class TransportFailedException : TransportException
    {
        public TransportFailedException(string message) : base(message)
        {
        }

        public TransportFailedException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// No reply came within the time; Elapsed is how long was waited, in milliseconds.
    /// </summary>
    public class TransportTimeoutException : TransportException
    {
        public TransportTimeoutException(string message, int elapsed)
            : base($"{message} ({elapsed} ms).")
        {
            Elapsed = elapsed;
        }

        public int Elapsed { get; }
    }
}

namespace Privito.Communication.Rif
{
    public class RifTimeoutException : TransportTimeoutException
    {
        public RifTimeoutException(string message, int elapsed) : base(message, elapsed)
        {
        }
    }
}

namespace Privito.Communication
{
    /// <summary>
    /// A native SDK call returned a status other than ACMP_STATUS_OK.
    /// </summary>
    public class AcmpNegativeStatusException : Exception
    {
        public AcmpNegativeStatusException(string function, NativeStatusEnum status)
            : base($"Function '{function}' failed - 0x{(uint)status:X8} ({status}).")
        {
            Function = function;
            Status = status;
        }

        public string Function { get; }

        public NativeStatusEnum Status { get; }
    }
}
