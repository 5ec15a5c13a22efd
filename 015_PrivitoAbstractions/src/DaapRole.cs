/*
 * Two roles; Internal is 0 and so the default.
 */
namespace Privito.Abstractions
{
    public enum DaapRole
    {
        Internal,
        External,
    }
}
