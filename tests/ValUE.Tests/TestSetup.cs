using System;
using System.IO;
using System.Runtime.CompilerServices;
using Privito.Common.PubSubEvents;

// ValUE keeps its state in statics (settings registry, admin mode), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValUE.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// ValUE's settings file lives under the user's application data folder; the tests point
        /// that folder (XDG_CONFIG_HOME on Linux) at a temporary one before any ValUE type is used.
        /// </summary>
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "ValUE.Tests." + Environment.ProcessId);

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("APPDATA", ConfigHome);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(ConfigHome, true);
            // ValUE's events (e.g. programming completed) need a bus, as ValUE's start sets one.
            EventAggregator.Configure(new DefaultEventAggregator());
        }
    }
}
