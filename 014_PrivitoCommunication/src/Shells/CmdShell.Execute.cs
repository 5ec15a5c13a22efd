using System.Diagnostics;

namespace Privito.Communication.Shells
{
	public partial class CmdShell
	{
		/// <summary>
		/// Runs the command through cmd.exe /c and returns its exit code; stdout and stderr come
		/// back separately.
		/// </summary>
		public int Execute(string command, out string result, out string error)
		{
			var process = new Process()
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = "cmd.exe",
					Arguments = $"/c {command}",
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					UseShellExecute = false,
					CreateNoWindow = true,
				}
			};

			process.Start();

			// Stderr is read on its own task so a full stderr pipe cannot stall stdout.
			var errorTask = process.StandardError.ReadToEndAsync();
			result = process.StandardOutput.ReadToEnd();
			error = errorTask.Result;

			process.WaitForExit();

			return process.ExitCode;
		}
	}
}
