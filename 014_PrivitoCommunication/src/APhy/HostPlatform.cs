namespace Privito.Communication.APhy;

/// <summary>
/// Managed-only enum with Unknown as the default value.
/// </summary>
public enum HostPlatform
{
    Unknown,
    Xavier,
    RaspberryPi
}
