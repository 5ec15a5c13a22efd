/*
 * Prepares the console tool's process before any command runs. Init installs fatal and task
 * exception hooks, loads the native communication libraries, configures the static event
 * aggregator and console dialog box, and swaps the console writers. It then parses the command
 * line into CydaLioSettings.Current and builds logging and the APhy SDK from those settings.
 * Parsing copies each option into the shared settings object and pushes several of them on to the
 * static CommunicationOptions and DiscoveringOptions, so later steps read values that InitSettings
 * wrote. Parse failures are printed and rethrown, and a help request surfaces as
 * HelpRequestedException for the caller to handle.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommandLine;
using Tools.Log4Net;
using ValUE.Business.Logging;
using ValUE.Common;
using ValUE.Common.Logging;
using ValUE.Common.Settings;
using Privito.Common.PubSubEvents;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Common;
using Privito.Common.Logging;
using Privito.Common.Notifying;
using Logs = ValUE.Common.Logging.Logs;

namespace CydaLio
{
    #region Classes

    public static class Bootstrapper
    {
        #region Methods

        /// <summary>
        /// The order matters. Exception hooks come first so that a failure in any later step ends
        /// through FatalExceptionHandler. InitSettings must run before InitLogging and
        /// InitCommunication, because both read LogLevel, LogFile and LogLevelAPhy from the
        /// settings it fills. Args is passed by ref because InitSettings trims it.
        /// </summary>
        public static void Init(ref string[] args)
        {
            InitExceptionHandling();
            InitNativeLibs();

            EventAggregator.Configure(new DefaultEventAggregator());

            Privito.Common.Notifying.DialogBox.Configure(new ConsoleDialogBox());

            InitConsole();
            InitSettings(ref args);
            InitLogging(CydaLioSettings.Current.LogLevel);
            InitCommunication();
        }

        public static void InitExceptionHandling()
        {
            // Exceptions that escape any thread reach here. The handler prints them and exits the
            // process with -1.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => HandleExceptionObject(e.ExceptionObject);

            // Faulted tasks whose exceptions nobody read are only logged at debug level, not
            // treated as fatal.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        private static void HandleExceptionObject(object exceptionObject)
        {
            Exception exception = exceptionObject as Exception;
            // The CLR can report thrown objects that do not derive from Exception. They are
            // wrapped so the fatal path always has an Exception to print.
            if (exception == null) exception = new NotSupportedException(string.Format("Unhandled exception doesn't derive from System. Exception: {0})", exceptionObject));
            Bootstrapper.FatalExceptionHandler(exception);
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed and returning true for each inner exception in Handle
            // means nothing is rethrown from the finalizer thread.
            e.SetObserved();
            e.Exception.Handle(ex =>
                               {
                                   Logs.Default.Debug(ex.Message);
                                   return true;
                               });
        }

        private static void FatalExceptionHandler(Exception e)
        {
            Console.Error.WriteLine("Fatal exception occurred: '{0}'", e.ToString());
            // Exits immediately with code -1 and runs no further cleanup in this class.
            Environment.Exit(-1);
        }

        private static void InitNativeLibs()
        {
            CommunicationInterop.LoadNativeLibsNetFramework();
        }

        public static void InitConsole()
        {
            // Both standard streams are replaced by TextWriterUnbuffered wrappers around the
            // previous writers. This happens before parsing, so parse error messages already go
            // through the wrappers.
            Console.SetOut(new TextWriterUnbuffered(Console.Out));
            Console.SetError(new TextWriterUnbuffered(Console.Error));
        }

        public static void InitSettings(ref string[] args)
        {
            try
            {
                // Unknown options are rejected rather than ignored, and option names match
                // regardless of case.
                var result = new Parser(settings =>
                                        {
                                            settings.IgnoreUnknownArguments = false;
                                            settings.CaseSensitive = false;
                                        }).ParseArguments<CommandLineArguments>(args);
                if (result.Tag == ParserResultType.NotParsed)
                {
                    var notParsedResult = (NotParsed<CommandLineArguments>)result;
                    var firstError = notParsedResult.Errors.SingleOrDefault();
                    // Only a lone help error is turned into HelpRequestedException. Any other
                    // parse failure becomes a plain Exception whose message joins all errors.
                    if (firstError != null && firstError.Tag == ErrorType.HelpRequestedError) throw new HelpRequestedException();
                    throw new Exception(CreateMessageFromResult(notParsedResult));
                }

                var parsResult = (Parsed<CommandLineArguments>)result;
                FillCmdSettings(parsResult);
                // Keeps only the leading tokens before the first one starting with "-", so the
                // caller sees just the positional part. For example, {"cmd", "0x10", "--rate",
                // "400"} becomes {"cmd", "0x10"}.
                args = args.TakeWhile(t => !t.StartsWith("-")).ToArray();
            }
            catch (HelpRequestedException)
            {
                // Help requests are rethrown without the error message below being printed.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, including one thrown while copying settings, is printed to
                // standard output and then rethrown unchanged.
                Console.WriteLine("Error occured during parameters parsing. {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Copies parsed options into CydaLioSettings.Current, overwriting whatever the settings
        /// held, and mirrors some of them into static communication and discovery options.
        /// </summary>
        private static void FillCmdSettings(Parsed<CommandLineArguments> arguments)
        {
            // Nullable options follow one pattern: a given value overrides the stored setting, and
            // the resulting setting, overridden or not, is always pushed on to the static option
            // beside it.
            if (arguments.Value.DeviceResponseTimeout != null) CydaLioSettings.Current.DeviceResponseTimeout = arguments.Value.DeviceResponseTimeout.Value;
            CommunicationOptions.DeviceResponseTimeout = CydaLioSettings.Current.DeviceResponseTimeout;

            if (arguments.Value.APhyAppResponseTimeout != null) CydaLioSettings.Current.APhyAppResponseTimeout = arguments.Value.APhyAppResponseTimeout.Value;
            CommunicationOptions.APhyAppResponseTimeout = CydaLioSettings.Current.APhyAppResponseTimeout;

            if (arguments.Value.RetryCount != null) CydaLioSettings.Current.RetryCount = arguments.Value.RetryCount.Value;
            Privito.Discovering.DiscoveringOptions.RetryCount = CydaLioSettings.Current.RetryCount;

            if (arguments.Value.RetryDelay != null) CydaLioSettings.Current.RetryDelay = arguments.Value.RetryDelay.Value;
            Privito.Discovering.DiscoveringOptions.RetryDelay = CydaLioSettings.Current.RetryDelay;

            if (arguments.Value.DevicePollingTimeout != null) CydaLioSettings.Current.DevicePollingTimeout = arguments.Value.DevicePollingTimeout.Value;
            CommunicationOptions.DevicePollingTimeout = CydaLioSettings.Current.DevicePollingTimeout;

            var i2cAddresses = arguments.Value.GetI2cAddresses();
            if (i2cAddresses != null) CydaLioSettings.Current.I2cAddresses = i2cAddresses;

            // From here on, most values are assigned unconditionally, so an option left out on the
            // command line replaces the stored setting with the parser's value for it.
            CydaLioSettings.Current.BlockSize = arguments.Value.BlockSize;
            CydaLioSettings.Current.ForceModeEnabled = arguments.Value.ForceMode;
            CydaLioSettings.Current.LogLevel = arguments.Value.LogLevel;
            // Both logging switches are set to true on every run, whatever the options say.
            CommunicationOptions.VcpLoggingEnabled = true;
            CommunicationOptions.APhyAppLoggingEnabled = true;
            CydaLioSettings.Current.LogFile = arguments.Value.LogFile;
            CydaLioSettings.Current.LogLevelAPhy = arguments.Value.LogLevelAPhy;
            CydaLioSettings.Current.LogFormatAPhy = arguments.Value.LogFormatAPhy;
            CydaLioSettings.Current.SubSystemBitValue = arguments.Value.SubSystemBit;
            CydaLioSettings.Current.BankSize = arguments.Value.BankSize;
            CydaLioSettings.Current.PageMask = arguments.Value.PageMask;
            // Rate feeds both the default UART baud rate and the I2C bit rate. Both keep their
            // previous values when no rate is given.
            if (arguments.Value.Rate != null)
            {
                CydaLioSettings.Current.Rate = arguments.Value.Rate;
                CommunicationOptions.UartBaudRates.DefaultRate = CydaLioSettings.Current.Rate.Value;
                CommunicationOptions.I2cBitRate = CydaLioSettings.Current.Rate.Value;
            }
            CydaLioSettings.Current.Product = arguments.Value.Product;
            CydaLioSettings.Current.FwVersion = arguments.Value.FwVersion;
            CydaLioSettings.Current.Leaves = arguments.Value.Leaves;
            CydaLioSettings.Current.Database = arguments.Value.Database;
            CydaLioSettings.Current.StartAddress = arguments.Value.StartAddress;
            CydaLioSettings.Current.BinaryFilePath = arguments.Value.BinaryFilePath;
            CydaLioSettings.Current.HexData = arguments.Value.HexData;
            CydaLioSettings.Current.TransportType = arguments.Value.TransportTypeOption;
            // These three settings are only replaced when the option is present.
            if (arguments.Value.Original != null) CydaLioSettings.Current.Original = arguments.Value.Original;
            if (arguments.Value.Output != null) CydaLioSettings.Current.Output = arguments.Value.Output;
            if (arguments.Value.Changed != null) CydaLioSettings.Current.Changed = arguments.Value.Changed;
            CydaLioSettings.Current.FwLogs = arguments.Value.FwLogs;
            CydaLioSettings.Current.Beacons = arguments.Value.Beacons;
            // Missing sequences become empty arrays, so later code never sees null for Args or
            // Sources.
            CydaLioSettings.Current.Args = arguments.Value.Args?.ToArray() ?? new string[] { };
            CydaLioSettings.Current.Sources = arguments.Value.Sources?.ToArray() ?? new string[] { };
            CydaLioSettings.Current.ServerCommand = arguments.Value.ServerCommand;
            CydaLioSettings.Current.Seq = arguments.Value.Seq;
            CydaLioSettings.Current.UserName = arguments.Value.UserName;
            CydaLioSettings.Current.Password = arguments.Value.Password;
        }

        /// <summary>
        /// Builds one message from every parse error, separated by ", ", each as "Tag : detail".
        /// For example, an unknown option and a missing required option give "UnknownOptionError :
        /// x, MissingRequiredOptionError : y".
        /// </summary>
        private static string CreateMessageFromResult(NotParsed<CommandLineArguments> result)
        {
            var messageBuilder = "";
            foreach (var error in result.Errors)
            {
                // The separator goes before every error except the first, so there is no trailing
                // comma.
                if (!string.IsNullOrEmpty(messageBuilder)) messageBuilder += ", ";
                switch (error.Tag)
                {
                    case ErrorType.UnknownOptionError:
                    case ErrorType.BadVerbSelectedError:
                    case ErrorType.BadFormatTokenError:
                        var tokenError = (TokenError)error;
                        messageBuilder += $"{error.Tag} : {tokenError.Token}";
                        break;
                    case ErrorType.MissingRequiredOptionError:
                    case ErrorType.MissingValueOptionError:
                    case ErrorType.MutuallyExclusiveSetError:
                    case ErrorType.RepeatedOptionError:
                    case ErrorType.SequenceOutOfRangeError:
                    case ErrorType.BadFormatConversionError:
                        var namedError = (NamedError)error;
                        messageBuilder += $"{error.Tag} : {namedError.NameInfo.NameText}";
                        break;
                    case ErrorType.HelpVerbRequestedError:
                        var outError = (HelpVerbRequestedError)error;
                        messageBuilder += $"{error.Tag} : {outError.Verb}";
                        break;
                    case ErrorType.NoVerbSelectedError:
                    case ErrorType.HelpRequestedError:
                    case ErrorType.VersionRequestedError:
                        messageBuilder += $"{error.Tag}";
                        break;
                    default:
                        // An error type not listed above throws. InitSettings catches this, prints
                        // it and rethrows it like any other parse failure.
                        throw new ArgumentOutOfRangeException();
                }
            }
            return messageBuilder;
        }

        public static void InitLogging(LogLevels levels)
        {
            // The provider itself accepts every level. Filtering is left to each appender.
            var logProvider = new Log4NetLogProvider(LogLevels.All);

            // The console shows only the levels that were requested.
            logProvider.AddAppender(new ConsoleLogAppender(LogPatterns.ConsoleCydaLio, new LevelsMatchFilter(levels)));

            if (CydaLioSettings.Current.LogFile != null)
            {
                // The file log falls back to Debug, Info and Error when the requested level is
                // None, so a log file is never empty just because console output was switched off.
                LogLevels logLevel = LogLevels.Debug | LogLevels.Info | LogLevels.Error;
                if (levels != LogLevels.None) logLevel = levels;
                logProvider.AddAppender(new FileLogAppender(CydaLioSettings.Current.LogFile, new ValUELogFilter(logLevel)));
            }

            // The lambda reads LogFormatAPhy each time a message is rendered, so a later change to
            // the setting takes effect without reconfiguring logging.
            logProvider.Repository.RendererMap.Put(typeof(APhyAppLogMessage), new APhyAppLogMessageRenderer(() => CydaLioSettings.Current.LogFormatAPhy));

            // Configured last, so that every appender and renderer is in place before logging
            // starts.
            LogManager.Configure(logProvider);
        }

        public static void InitCommunication()
        {
            // The APhy SDK is only started on Windows or Linux ARM. Elsewhere this step is
            // skipped.
            if (ValUEEnv.IsWin || ValUEEnv.IsLinuxArm)
            {
                APhySdk.Init();
                if (CydaLioSettings.Current.LogLevelAPhy == LogLevels.None)
                {
                    APhySdk.InitLogsConsoleDisabled();
                }
                else
                {
                    // Each distinct flag in LogLevelAPhy becomes the lowercase first letter of its
                    // name. For example, flags Debug and Error give "de", in the order
                    // GetUniqueFlags returns them.
                    var flags = new string(CydaLioSettings.Current.LogLevelAPhy.GetUniqueFlags().Select(x => x.ToString().ToLower()[0]).ToArray());
                    APhySdk.InitLogsConsoleEnabled(LogPatterns.ConsoleCydaLioAPhy, flags);
                }
            }
            // Applied on every platform, outside the SDK branch.
            CommunicationOptions.ApplyWin7TlsWorkaround();
        }

        #endregion Methods

        /// <summary>
        /// Signals that the user asked for help. InitSettings lets it pass through without printing
        /// an error.
        /// </summary>
        public class HelpRequestedException : Exception
        {
        }
    }

    #endregion Classes
}
