/*
 * Holds a replaceable process-wide factory for share clients; by default each Create call builds a
 * new SignalR client for the given address.
 */
namespace Privito.Communication.Sharing
{
	public class ShareClientFactory : IShareClientFactory
	{
		public static IShareClientFactory Instance { get; private set; } = new ShareClientFactory();

		public static void Configure(IShareClientFactory factory)
		{
			Instance = factory;
		}

		protected ShareClientFactory()
		{
		}

		public virtual IShareClient Create(ShareAddress uri)
		{
			return new ShareSignalRClient(uri);
		}
	}
}
