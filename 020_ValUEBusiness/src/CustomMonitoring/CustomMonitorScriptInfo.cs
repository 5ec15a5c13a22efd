using System;
using System.IO;

namespace ValUE.Business.CustomMonitoring
{
	/// <summary>
	/// Contains information about the script (source) of a custom monitor config file.
	/// </summary>
	public class CustomMonitorScriptInfo
	{
		public const string DEFAULT_EXTENSION = "vcs";

		/// <summary>
		/// The file path to the script.
		/// </summary>
		public string Path { get; }
		/// <summary>
		/// Whether the path was explicitly specified.
		/// </summary>
		public bool IsExplicitPath { get; }

		public CustomMonitorScriptInfo(string path) : this(path, false) { }

		/// <param name="path">The file path to the script.</param>
		/// <param name="isExplicit">Whether the path was explicitly specified.</param>
		public CustomMonitorScriptInfo(string path, bool isExplicit)
		{
			Path = path;
			IsExplicitPath = isExplicit;
		}

		public bool FileExists => File.Exists(Path);

		/// <summary>
		/// Resolves the script information from a configuration file path.
		/// </summary>
		/// <param name="configPath">The config file path to resolve from.</param>
		public static CustomMonitorScriptInfo Resolve(string configPath)
		{
			return Resolve(configPath, null);
		}

		/// <summary>
		/// Resolves the script information from a configuration file path, potentially also using a script path.
		/// </summary>
		/// <param name="configPath">The config file path to resolve from.</param>
		/// <param name="scriptPath">An optional script path.</param>
		public static CustomMonitorScriptInfo Resolve(string configPath, string scriptPath)
		{
			if(string.IsNullOrWhiteSpace(configPath))
				throw new ArgumentException("Config path is null or empty.", nameof(configPath));

			var dir = System.IO.Path.GetDirectoryName(configPath);
			// An empty script path still counts as explicit, because only null falls through to
			// derivation.
			if(scriptPath != null)
			{
				// An existing script path is used as given; otherwise it is taken relative to the
				// config file's directory, e.g. "s.vcs" next to "C:\m\a.cfg" becomes "C:\m\s.vcs".
				var explicitScriptPath = File.Exists(scriptPath) ? scriptPath : System.IO.Path.Combine(dir, scriptPath);
				return new CustomMonitorScriptInfo(explicitScriptPath, true);
			}

			// Without a script path, the script is the config file with its extension replaced,
			// e.g. "a.cfg" becomes "a.vcs"; this path is not checked for existence.
			var derivedScriptPath = System.IO.Path.ChangeExtension(configPath, DEFAULT_EXTENSION);
			return new CustomMonitorScriptInfo(derivedScriptPath, false);
		}

		/// <summary>
		/// Empty configuration file path.
		/// </summary>
		public static readonly CustomMonitorScriptInfo Empty = new CustomMonitorScriptInfo(string.Empty);
	}
}
