/*
 * Status of an interface, from NotAvailable to Locked or Unlocked.
 */
namespace ValUE.Business
{
    public enum InterfaceStatus
    {
        NotAvailable,
        Disabled,
        Enabled,
        Locked,
        Unlocked
    }
}
