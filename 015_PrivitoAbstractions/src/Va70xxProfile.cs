/*
 * P1 is zero; SP1_PROFILE and SP2_PROFILE alias P1 and P2.
 */
namespace Privito.Abstractions
{
    public enum Va70xxProfile
    {
        P1,
        P2,
        Trained,
        Untrained,
        SP1_PROFILE = P1,
        SP2_PROFILE = P2,
    }
}
