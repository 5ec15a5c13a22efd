/*
 * Sequential pair of reset items, actual first, then override.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct ResetConfig
{
    public ResetConfigItem actual;
    public ResetConfigItem @override;
}
