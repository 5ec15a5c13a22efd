namespace Privito.Communication.Hif1
{
    /// <summary>
    /// HIF1 (GEN 1.0) commands at byte level; the typed commands and transactions are extensions
    /// in Privito.Discovering.
    /// </summary>
    public class Hif1Api : Api
    {
        public Hif1Api(ITransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// One or more packed commands; the transport splits them by their codes and returns the
        /// replies.
        /// </summary>
        public byte[] RunExchange(byte[] request)
        {
            return Transport.Exchange(request, CreateContext(null));
        }

        /// <summary>
        /// One command whose reply is dataLength bytes, after a return-code byte when hasRetCode;
        /// the transport checks that code and strips it.
        /// </summary>
        public byte[] RunCommand(byte[] request, uint dataLength, bool hasRetCode = true)
        {
            return Transport.Exchange(request, CreateContext(options =>
            {
                options.ExpectedResponseLength = (int)dataLength + (hasRetCode ? 1 : 0);
                options.Hif1.HasRetCode = hasRetCode;
            }));
        }

        public static Hif1Api Create(string port)
        {
            return TransportHub.GetOrCreate(port).CreateHif1Api();
        }

        private TransportContext CreateContext(Action<TransportContextOptions> configure)
        {
            return TransportContext.Create(configure).ApplyCommunicationOptions(Transport.PortDefinition);
        }
    }
}
