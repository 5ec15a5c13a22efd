/*
 * Gets a share client for an address from whichever factory is currently configured.
 */
namespace Privito.Communication.Sharing
{
    public static class ShareClients
    {
        public static IShareClient GetClient(ShareAddress address)
        {
            return ShareClientFactory.Instance.Create(address);
        }
    }
}
