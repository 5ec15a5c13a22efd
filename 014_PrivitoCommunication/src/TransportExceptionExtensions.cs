using System;
using Privito.Common;
using Privito.Communication.APhy;

namespace Privito.Communication
{
    /// <summary>
    /// Failures worth another try: the exception or one of its inner exceptions is one of these.
    /// </summary>
    public static class TransportExceptionExtensions
    {
        /// <summary>
        /// A timeout or a failed exchange of the transport.
        /// </summary>
        public static bool ContainsTransient(this Exception ex)
        {
            return ex.Contains<TransportTimeoutException>() || ex.Contains<TransportFailedException>();
        }

        /// <summary>
        /// While a chip restarts after a warm reset it does not answer, so the native call ends
        /// waiting for the response or out of polling attempts.
        /// </summary>
        public static bool ContainsAcmpResetIgnoredError(this Exception ex)
        {
            const NativeStatusEnum noAnswer = NativeStatusEnum.NATIVE_WAIT_FOR_RESPONSE_FAILED | NativeStatusEnum.NATIVE_MAX_POLLING_ATTEMPS_REACHED;
            return ex.Contains<AcmpNegativeStatusException>(x => (((AcmpNegativeStatusException)x).Status & noAnswer) != 0);
        }
    }
}
