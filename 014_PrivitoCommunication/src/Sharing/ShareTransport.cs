/*
 * Sends each exchange to a share session instead of a local port, blocking until the session's
 * follower replies or the client times out.
 */
using System;

namespace Privito.Communication.Sharing
{
	public class ShareTransport : ITransport
	{
		private ShareInterface _interface;
		private IShareClient _client;

		public ShareTransport(IInterface @interface, ProtocolType protocol)
		{
			// Any other interface type throws ArgumentException; the client comes from the factory
			// for the interface's server address.
			_interface = @interface as ShareInterface ?? throw new ArgumentException($"{nameof(ShareInterface)} expected");
			_client = ShareClients.GetClient(_interface.ShareDefinition.Uri.Server);
			Protocol = protocol;
		}

		public ProtocolType Protocol { get; }

		public string PortName => _interface.Name;

		public PortName PortDefinition => _interface.Definition;

		public byte[] Exchange(byte[] payload, TransportContext context)
		{
			var sessionId = ((SharePortName)_interface.Definition).SessionId;
			var port = ((SharePortName)_interface.Definition).RemotePort;
			var protocol = Protocol.ToShareProtocol();
			// The expected response length is null when the context or its options are null.
			return _client.Exchange(sessionId, port, protocol, payload, context?.Options?.ExpectedResponseLength);
		}
	}
}
