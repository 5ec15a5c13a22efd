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

		/// <summary>
		/// Only double quotes are escaped before wrapping the command in bash -c "...", so other
		/// shell characters are still interpreted by bash.
		/// </summary>
		public int Execute(string command, out string result, out string error)
		{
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

			// Stdout is read to the end before stderr, and both are read before WaitForExit.
			result = process.StandardOutput.ReadToEnd();
			error = process.StandardError.ReadToEnd();

			process.WaitForExit();

			return process.ExitCode;
		}
	}
}
