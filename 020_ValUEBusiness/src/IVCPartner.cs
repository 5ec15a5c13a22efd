/*
 * A partner reached through a chip port, with an optional numeric id.
 */
namespace ValUE.Business
{
    public interface IVCPartner
    {
        ChipPort Port { get; }
        int? Id { get; }
    }
}
