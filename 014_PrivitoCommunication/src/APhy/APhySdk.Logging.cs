/*
 * Forwards configuration of the native library's own log: the file name, severity filters per
 * output, rollup limits, per-output format and severity colors, plus direct message entry and
 * teardown. InitLogs in APhySdk.cs calls these in a fixed order during Init.
 */
using System.Runtime.CompilerServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				/// <summary>
				/// InitLogs calls this with null before setting the file name, so the name that
				/// ends up in use is the one given to logging_set_filename_ptr.
				/// </summary>
				public static void logging_init_defaults(string filename) {
						libvalens_aphy.logging_init_defaults(filename);
				}

				public static void logging_set_filename_ptr(string filename) {
						libvalens_aphy.logging_set_filename_ptr(filename);
				}

				public static string  logging_get_filename() {
						var __result__ = libvalens_aphy.logging_get_filename();
						return (__result__);
				}






				public static void logging_add_message(LogSeverityEnum severity, string file, int line, string fmt) {
						libvalens_aphy.logging_add_message(severity, file, line, fmt);
				}

				public static void logging_destroy() {
						libvalens_aphy.logging_destroy();
				}

				/// <summary>
				/// InitLogs passes 1024 as sizeLimitKb and 2 as rollupCount.
				/// </summary>
				public static void logging_set_rollup(uint sizeLimitKb, ushort rollupCount) {
						libvalens_aphy.logging_set_rollup(sizeLimitKb, rollupCount);
				}

				public static void logging_set_severity(LogOutputFlagEnum outputBitmask, string severitiesInput) {
						libvalens_aphy.logging_set_severity(outputBitmask, severitiesInput);
				}

				/// <summary>
				/// This is the only setter here that reports a result, as a bool from native code.
				/// </summary>
				public static bool logging_set_format(LogOutputIdEnum output, string format) {
						var __result__ = libvalens_aphy.logging_set_format(output, format);
						return (__result__);
				}

				public static void logging_set_severity_color(LogSeverityEnum severity, string color) {
						libvalens_aphy.logging_set_severity_color(severity, color);
				}

		}
}
