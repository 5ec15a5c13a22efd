/*
 * Creates an IShareClient for the given ShareAddress.
 */
namespace Privito.Communication.Sharing
{
    public interface IShareClientFactory
    {
        IShareClient Create(ShareAddress address);
    }
}
