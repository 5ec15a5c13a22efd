/*
 * Static shortcuts to named logs from LogManager, the log named Default, and plain console output.
 */
using System;
using Privito.Common.Logging;

namespace TordeNo.Logging
{
    internal static class Logs
    {
        internal const string DefaultLogName = "Default";

        internal static ILog Default => LogManager.GetLog(DefaultLogName);

        internal static ILog Get(string key) => LogManager.GetLog(key);

        internal static void ConsoleWriteLine(string message) => Console.WriteLine(message);
    }
}
