/*
 * Prepares the process before the server starts: a machine-wide named mutex detects a second
 * instance, and Boot picks the server address, builds the configuration from a per-user file with
 * command-line overrides, and applies it. The apply step runs once inside Boot and again each time
 * the provider raises ConfigChanged, rebuilding logging and the shared communication options from
 * the current values. GetConfigProvider returns null until Boot has run. Boot loads the native
 * communication libraries and initializes the device SDK only after the configuration is in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Reflection;
using Privito.Common;
using Privito.Common.Logging;
using Privito.Common.Notifying;
using Privito.Common.Platform;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.Server;
using Tools.Log4Net;
using TordeNo.Config;

namespace TordeNo
{
    public class Bootstrapper
    {
        public const string AppName = "TordeNo";
        public static string AppVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Kept in a static field so the owned mutex stays referenced for as long as the process
        /// runs.
        /// </summary>
        private static Mutex _appMutex;
        private static IConfigProvider _configProvider;

        /// <summary>
        /// Per-user file under the roaming application data folder, inside a vendor folder and an
        /// application folder.
        /// </summary>
        private static string ConfigFileAppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Privito", AppName, "TordeNo.vconfig"));

        public static bool TryCreateSingleInstance()
        {
            // The "Global\" prefix makes the name visible across all sessions on the machine, and
            // the out flag is true only when this call created the mutex.
            _appMutex = new Mutex(true, "Global\\TordeNo", out bool appMutexFirstInstance);
            return appMutexFirstInstance;
        }

        public static IConfigProvider GetConfigProvider()
        {
            return _configProvider;
        }

        public static void Boot(ConfigFrame cliOptions)
        {
            // A command-line address wins; otherwise the user picks from the local addresses, and
            // that prompt comes before any configuration is loaded.
            ServerAddress activeServerAddress = cliOptions.Address != null ? new ServerAddress(cliOptions.Address) : SelectServerAddress();
            // File values are read first, command-line options then overwrite them, and the merged
            // result is validated.
            _configProvider = new ConfigProvider().Build(ConfigFileAppDataPath).Override(cliOptions).Validate();
            _configProvider.ActiveServerAddress = activeServerAddress;
            int maxThreadsPool = _configProvider.Config.MaxPendingConnections;
            // Raising the pool minimum for both worker and I/O threads lets up to
            // MaxPendingConnections blocking handlers start at once.
            ThreadPool.SetMinThreads(maxThreadsPool, maxThreadsPool); // Prevent threads starvation
            _configProvider.ConfigChanged += OnConfigProvider_ConfigChanged;
            // Called directly once so the settings take effect now and not only after a later
            // change; the handler ignores its sender and arguments.
            OnConfigProvider_ConfigChanged(null, null);

            InitNativeLibs();
            InitCommunication();
        }

        private static void InitNativeLibs()
        {
            CommunicationInterop.LoadNativeLibsNetFramework();
        }

        private static void InitCommunication()
        {
            // The device SDK is initialized only on Windows and Linux ARM, which is why Program
            // checks Initialized before destroying it.
            if (PlatformInfo.IsWin || PlatformInfo.IsLinuxArm)
            {
                APhySdk.Init();
            }
        }

        private static void OnConfigProvider_ConfigChanged(object sender, EventArgs e)
        {
            // Reads the provider's current Config on every call, so values set by a later override
            // are picked up here.
            IConfigProvider configProvider = _configProvider;
            TordeNoConfig config = configProvider.Config;
            // Update common communication configuration
            CommunicationOptions.DeviceResponseTimeout = config.DeviceResponseTimeout;
            // Update bootstrapper configuration
            Log4NetLogProvider.Reset();
            // The provider gets the union of both level sets while each appender filters to its
            // own, so console Info with file Debug lets only Debug events reach the file.
            Log4NetLogProvider logProvider = new Log4NetLogProvider(config.LogLevelsConsole | config.LogLevelsFile);
            logProvider.AddAppender(new ConsoleLogAppender(LogPatterns.ConsoleTordeNo, new LevelsMatchFilter(config.LogLevelsConsole)));
            // No file appender is created when file logging is set to None.
            if (config.LogLevelsFile != LogLevels.None)
            {
                logProvider.AddAppender(new FileLogAppender(config.LogFilePath, config.LogFileSize, config.LogBackupsNumber, new LevelsMatchFilter(config.LogLevelsFile)));
            }
            LogManager.Configure(logProvider);
            // Cleared before refilling so pairs dropped from the configuration do not remain; a
            // repeated key keeps its last value.
            CommunicationOptions.UartBaudRates.Clear();
            foreach (var uartBaudRate in config.UartBaudRatePairs)
            {
                CommunicationOptions.UartBaudRates[uartBaudRate.Key] = uartBaudRate.Value;
            }
        }

        private static ServerAddress SelectServerAddress()
        {
            const int defaultPort = 11000;
            List<ServerAddress> addresses = ServerUtils.GetAvailableAddresses(defaultPort);
            // Ask user to select server address
            return DialogBox.Prompt("Available Addresses:", addresses);
        }

        /// <summary>
        /// Pairs an address with a list position and prints it as "[index] -&gt; address".
        /// </summary>
        private class ServerAddressItem
        {
            public ServerAddressItem(int index, ServerAddress address)
            {
                Index = index;
                Address = address;
            }

            public int Index { get; private set; }

            public ServerAddress Address { get; private set; }

            public override string ToString()
            {
                return string.Format("[{0}] -> {1}", Index, Address);
            }
        }
    }
}
