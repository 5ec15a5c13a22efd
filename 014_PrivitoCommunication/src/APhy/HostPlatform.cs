namespace Privito.Communication.APhy;

/// <summary>
/// Managed-only enum with Unknown as the default value.
/// </summary>
public enum HostPlatform
{
    Unknown,
    Xavier,
    RaspberryPi,

    // Host platforms used by Privito.Discovering.
    VS680 = 3,
    MVEP = 4,
}
