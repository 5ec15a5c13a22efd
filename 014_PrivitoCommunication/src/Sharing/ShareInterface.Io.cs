using System;

namespace Privito.Communication.Sharing
{
	public partial class ShareInterface
	{
		/// <summary>
		/// A shared port exchanges whole requests through the share service, so raw send and
		/// receive are refused; ShareTransport does the exchange.
		/// </summary>
		public void Send(byte[] buffer, TransportContext context)
		{
			throw new NotSupportedException($"Raw send is not supported on shared port '{Name}'; use {nameof(ShareTransport)}.");
		}

		public byte[] Receive(TransportContext context)
		{
			throw new NotSupportedException($"Raw receive is not supported on shared port '{Name}'; use {nameof(ShareTransport)}.");
		}
	}
}
