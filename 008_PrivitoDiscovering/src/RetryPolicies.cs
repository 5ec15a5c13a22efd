using Privito.Communication.Hif;
using Privito.Communication.Vcp;

namespace Privito.Discovering
{
    /// <summary>
    /// Retry policies for Api.RetryPolicy.
    /// </summary>
    public static class RetryPolicies
    {
        /// <summary>
        /// Retries only while the chip is busy: VCP answers ResponseNotReady or HIF answers
        /// CommandNotReady.
        /// </summary>
        public static bool VcpOrHifNotReady(Exception ex)
        {
            return (ex is VcpReturnCodeException vcp && vcp.Code == VcpReturnCode.ResponseNotReady)
                || (ex is HifReturnCodeException hif && hif.Code == HifReturnCode.CommandNotReady);
        }
    }
}
