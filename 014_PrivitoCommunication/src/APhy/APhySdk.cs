/*
 * Holds the managed entry points around the native wrappers. Init sets up native logging, starts
 * the native environment and records the SDK version. Destroy stops it. The ValidateStatusCode
 * overloads turn the different native status types into exceptions. Initialized and Version are
 * static state, assigned at the end of a successful Init.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
	public static partial class APhySdk
	{
		/// <summary>
		/// The setter is private, and only Init sets it, after native init has succeeded.
		/// </summary>
		public static bool Initialized { get; private set; }
		/// <summary>
		/// Version is set during the Init function call
		/// </summary>
		public static APhySdkVersion Version { get; set; }

		/// <summary>
		/// Takes the first space-separated token of the native version text; for example, "1.2.3
		/// extra" gives "1.2.3". Text with no tokens gives an empty string.
		/// </summary>
		public static string VersionString =>
			Marshal.PtrToStringAnsi(Version.versionString).Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;

		/// <returns>major.minor.patch >= version</returns>
		public static bool VersionIsGE(byte major, byte minor, byte patch)
			=> Version.major != major ? Version.major > major
			: Version.minor != minor ? Version.minor > minor
			: Version.patch >= patch;

		/// <summary>
		/// The steps run in order: native logging, then privito_aphy_init, then the version query.
		/// A failure in either of the first two throws before Initialized or Version is set.
		/// </summary>
		public static void Init(string? logfile = null, string logFileSeverity = "ewi", string logConsoleSeverity = "ewi")
		{
			try
			{
				InitLogs(logfile, logFileSeverity, logConsoleSeverity);
			}
			catch (Exception ex)
			{
				// The logging failure is wrapped, with the original kept as the inner exception.
				throw new Exception("Failed to init aphysdk logging.", ex);
			}

			bool result = false;
			try
			{
				result = privito_aphy_init(false);
			}
			catch (Exception ex)
			{
				throw new Exception("Exception while calling function 'privito_aphy_init'.", ex);
			}

			// A false return throws its own exception, separate from the wrapped one raised when
			// the call itself throws.
			if (result == false)
				throw new Exception("Failed to init privito aphy environment.");

			var version = aphy_sdk_version();
			Logs.Default.Debug($"privito_aphy-{Marshal.PtrToStringAnsi(version.versionString)} loaded.");
			Initialized = true;
			Version = version;
		}

		static void InitLogs(string? file, string fileSeverity, string consoleSeverity)
		{
			// Defaults are applied with a null name first. logging_set_filename_ptr then gets
			// file, which is null when Init had no logfile.
			logging_init_defaults(null);
			logging_set_filename_ptr(file);
			logging_set_severity(LogOutputFlagEnum.LOG_OUTPUT_FILE, fileSeverity);
			// Native rollup limit: 1024 as sizeLimitKb and 2 as rollupCount.
			logging_set_rollup(1024, 2);
			// A null or empty consoleSeverity skips the stdout setting, leaving it as the defaults
			// set it.
			if (!string.IsNullOrEmpty(consoleSeverity))
				logging_set_severity(LogOutputFlagEnum.LOG_OUTPUT_STDOUT, consoleSeverity);
		}

		/// <summary>
		/// Returns nothing; the bool from privito_aphy_destroy is dropped.
		/// </summary>
		public static void Destroy() => privito_aphy_destroy();

		/// <summary>
		/// Only NativeStatusEnum failures throw the dedicated AcmpNegativeStatusException. The
		/// other overloads throw a plain Exception with the function name and code in its message.
		/// </summary>
		public static void ValidateStatusCode(string function, NativeStatusEnum code)
		{
			if (code != NativeStatusEnum.ACMP_STATUS_OK)
				throw new AcmpNegativeStatusException(function, code);
		}

		public static void ValidateStatusCode(string function, FifoExchangeCodeEnum code)
		{
			if (code != FifoExchangeCodeEnum.FIFO_EXCHANGE_SUCCESS)
				throw new Exception($"Function '{function}' failed - {code}.");
		}

		internal static void ValidateStatusCode(string function, CyletraReturnEnum code)
		{
			if (code != CyletraReturnEnum.CYLETRA_RET_OK)
				throw new Exception($"Function '{function}' failed - {code}.");
		}
		/// <summary>
		/// Zero means success. For example, code -3 passed with "rif_serialize" throws "Function
		/// 'rif_serialize' failed - status code -3."
		/// </summary>
		public static void ValidateStatusCode(string function, int code)
		{
			if (code != 0)
				throw new Exception($"Function '{function}' failed - status code {code}.");
		}
	}
}
