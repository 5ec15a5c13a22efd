/*
 * Read-only view of a chip family and firmware version.
 */
namespace Privito.Abstractions
{
    public interface IAPhyApp
    {
        ChipFamily Family { get; }
        APhyAppVersion Version { get; }
    }
}
