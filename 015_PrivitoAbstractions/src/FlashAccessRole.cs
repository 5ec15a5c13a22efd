/*
 * Two roles a party can take in flash access: Master or Slave.
 */
namespace Privito.Abstractions
{
    public enum FlashAccessRole
    {
        Master,
        Slave,
    }
}
