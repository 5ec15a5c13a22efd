/*
 * Two firmware types; None is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum FirmwareType
    {
        None,
        Official,
    }
}
