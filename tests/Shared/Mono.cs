using System.Diagnostics;
using System.IO;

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
            var info = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(Root, exe));
            foreach (var a in args) info.ArgumentList.Add(a);
            using var p = Process.Start(info);
            var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return (p.ExitCode, output);
        }
    }
}
