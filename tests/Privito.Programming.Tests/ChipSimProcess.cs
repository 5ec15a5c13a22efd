using System;
using System.Diagnostics;
using System.IO;

namespace Privito.Programming.Tests
{
    /// <summary>
    /// The stand-in chip (stubs/ChipSim) as a process: its pseudo-terminal is linked under a temp
    /// folder, and its slave "pts/N" is the UART port the code under test opens.
    /// </summary>
    public sealed class ChipSimProcess : IDisposable
    {
        private readonly Process _process;

        public ChipSimProcess(params string[] args)
        {
            // ChipSim is built beside this test project under the same configuration.
            var output = new DirectoryInfo(AppContext.BaseDirectory);
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "ChipSim", "bin", output.Parent.Name, output.Name, "ChipSim.dll");
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(dll);
            info.ArgumentList.Add("--link");
            info.ArgumentList.Add(Path.Combine(Directory.CreateTempSubdirectory().FullName, "ttyUSB0"));
            foreach (var arg in args)
            {
                info.ArgumentList.Add(arg);
            }

            _process = Process.Start(info);
            // "VS6320 (TX, id ...) on <link> -> /dev/pts/N"
            var line = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("ChipSim did not start.");
            PortName = line.Substring(line.LastIndexOf("/dev/", StringComparison.Ordinal) + "/dev/".Length);
        }

        public string PortName { get; }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
