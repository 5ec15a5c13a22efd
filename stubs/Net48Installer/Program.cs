// Stand-in for NDP48-x86-x64-AllOS-ENU.exe, the Microsoft .NET Framework 4.8 offline installer that the
// Buddy Updater launcher (012_part) embeds as its net48.exe resource and runs with "/q /norestart" when
// HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full has no Release of 528040 (4.8) or more.
// Under Mono the 4.8 runtime is Mono itself, so installing it comes down to recording its release there,
// in Mono's registry; the installer's arguments are ignored and exit code 0 means installed.
using Microsoft.Win32;

namespace Net48Installer
{
    static class Program
    {
        static void Main()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                key.SetValue("Release", 528040);
        }
    }
}
