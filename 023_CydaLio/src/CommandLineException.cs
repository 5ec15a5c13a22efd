using System;

namespace CydaLio
{
    /// <summary>
    /// Common type for command line exceptions.
    /// </summary>
    public class CommandLineException : Exception
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public CommandLineException(string message)
        :base(message)
        {
        }
    }
}
