using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

/// <summary>
/// Three byte-sized boot selections; only bootMode applies to VA7031.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ResetConfigItem
{
    public Va7044BootModeEnum swProt;
    public Va7044BootFromEnum flash;
    public Va7031BootFromEnum bootMode; // This is only applicable for VA7031
}
