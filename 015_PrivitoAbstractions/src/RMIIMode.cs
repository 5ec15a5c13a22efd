/*
 * Interface mode; RMII is zero, so a default value reads as RMII, not Off.
 */
namespace Privito.Abstractions
{
    public enum RMIIMode
    {
        RMII,
        MII,
        Off,
        On,
    }
}
