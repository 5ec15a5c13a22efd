/*
 * Carries one shared exchange as the follower receives it: its id, target port, protocol name and
 * request payload.
 */
namespace Privito.Communication.Sharing
{
	public class ShareExchangeInfo
	{
		public string Id { get; set; }

		public string Port { get; set; }

		public string Protocol { get; set; }

		public byte[] Request { get; set; }

		public int? ExpectedResponseLength { get; set; }

		public byte[] Response { get; set; }

		public string Error { get; set; }
	}
}
