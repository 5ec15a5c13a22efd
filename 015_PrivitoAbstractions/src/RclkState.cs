/*
 * Enable is zero, so a default value means enabled, not disabled.
 */
namespace Privito.Abstractions
{
    public enum RclkState
    {
        Enable,
        Disable
    }
}
