/*
 * Runs a command line through /bin/bash -c on the local machine and returns its exit code along
 * with the captured stdout and stderr.
 */
using System.Diagnostics;

namespace Privito.Communication.Shells
{
	public class BashShell : IShell
	{
		public ShellPlatform Platform => ShellPlatform.Linux;

		public bool IsPasswordExpected => false;

		public void SetPassword(string password)
		{
			throw new System.NotSupportedException();
		}

		public int Execute(string command, out string result, out string error)
		{
			// Double quotes are backslash-escaped so the command stays one quoted argument: echo
			// "a b" becomes -c "echo \"a b\"".
			string escapedArgs = command.Replace("\"", "\\\"");

			var process = new Process()
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = $"/bin/bash",
					Arguments = $"-c \"{escapedArgs}\"",
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					UseShellExecute = false,
					CreateNoWindow = true,
				}
			};

			process.Start();

			// Stderr is read in the background while stdout is read, and both are read before WaitForExit.
			var errorTask = process.StandardError.ReadToEndAsync();
			// Reading both streams at once keeps the process from stalling on a full pipe buffer.
			result = process.StandardOutput.ReadToEnd();
			error = errorTask.Result;

			process.WaitForExit();

			return process.ExitCode;
		}
	}
}
