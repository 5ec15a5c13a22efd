using System;
using Privito.Common;
using Privito.Communication;

namespace ValUE.ViewModels
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Whether the exception or one of its inner exceptions is a transport timeout.
        /// </summary>
        public static bool ContainsTransportTimeout(this Exception ex)
        {
            return ex.Contains<TransportTimeoutException>();
        }
    }
}
