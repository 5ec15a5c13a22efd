using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests.Shared
{
    /// <summary>Runs a net48 program of the build under mono and gives back its exit code and output.</summary>
    public static class Mono
    {
        public static string Root { get; } = FindRoot();

        static string FindRoot()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")) || dir.Name == "tests")
                dir = dir.Parent;
            return dir.FullName;
        }

        public static (int ExitCode, string Output) Run(string exe, params string[] args)
        {
            // Arguments as one quoted string, so this also builds for net48 (no ArgumentList there).
            var quoted = new[] { Path.Combine(Root, exe) }.Concat(args).Select(a => "\"" + a + "\"");
            var info = new ProcessStartInfo("mono", string.Join(" ", quoted)) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using var p = Process.Start(info);
            var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return (p.ExitCode, output);
        }
    }
}
