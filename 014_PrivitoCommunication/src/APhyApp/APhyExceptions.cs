/*
 * APhyAppException has an internal constructor, so only code in its own assembly can create it or
 * derive from it. APhyAppNegativeResponseException keeps the HostStatusEnum of a negative response
 * and includes it in its message.
 */
using System;
using Privito.Communication.APhy;

namespace Privito.Communication.APhyApp
{
    public class APhyAppException : Exception
    {
        internal APhyAppException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Indicates negative response as part of A-PHY command response.
    /// </summary>
    public class APhyAppNegativeResponseException : APhyAppException
    {
        public APhyAppNegativeResponseException(HostStatusEnum status) :
            base(FormatMessage(status))
        {
            Status = status;
        }

        public HostStatusEnum Status { get; }

        private static string FormatMessage(HostStatusEnum status) =>
            $"A-PHY message negative response status {status}.";
    }
}
