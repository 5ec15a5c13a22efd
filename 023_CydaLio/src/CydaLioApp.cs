/*
 * Runs one command-line invocation. Run initialises the bootstrapper, logs the arguments with
 * passwords masked and hands off to Execute, which prints the version, builds a Feature from the
 * arguments and executes it. CreateFeature maps each parsed command id to a feature class; when
 * parsing fails, it falls back to a .vcs extension script named by the first argument. Execute
 * catches parse errors and other failures, reports them on standard error and returns
 * RetCodeFailure, and it tears down the communication transports afterwards whatever the outcome.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using Tools.Scripting;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Communication.APhyApp;
using Privito.Communication.Ethernet;
using Privito.Communication.Rif;
using System.Linq;
using Privito.Common;
using ValUE.Common.Logging;
using System.Diagnostics;

namespace CydaLio
{
    public class CydaLioApp
    {
        public const int RetCodeSuccess = 0;
        public const int RetCodeFailure = -1;

        /// <summary>
        /// Defaults to the shared InterfaceFactory instance. The other constructor accepts any
        /// IInterfaceFactory, which is exposed as PortFactory.
        /// </summary>
        public CydaLioApp() : this(InterfaceFactory.Instance)
        {
        }

        public CydaLioApp(IInterfaceFactory portFactory)
        {
            PortFactory = portFactory;
        }

        public IInterfaceFactory PortFactory { get; }

        public Version Version => Assembly.GetExecutingAssembly().GetName().Version;

        public string Help
        {
            get
            {
                // The resource name is resolved relative to CydaLioApp's namespace, so the
                // embedded file must be CydaLio.Help.txt. A missing resource gives a null stream,
                // which StreamReader rejects, and the text is read anew on every access.
                using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CydaLioApp), "Help.txt"))
                {
                    using (var sr = new StreamReader(resourceStream))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        public string Location => AppContext.BaseDirectory;

        /// <summary>
        /// When Location ends with a directory separator, GetDirectoryName only drops that
        /// separator, so the Extensions folder sits beside the executable.
        /// </summary>
        public string ExtensionsPath => Path.Combine(Path.GetDirectoryName(Location), "Extensions");

        /// <summary>
        /// When set, Execute returns this value instead of RetCodeSuccess after a feature succeeds.
        /// </summary>
        public int? RetCodeSuccessCustom { get; set; }

        public int Run(string[] args)
        {
            try
            {
                // Called first and with args by reference, so every later step sees the argument
                // list as Init leaves it. A help request surfaces as HelpRequestedException.
                Bootstrapper.Init(ref args);

                Logs.Default.Info("CydaLio started: CydaLio " + MaskSecrets(args));
                var retCode = Execute(args);
                Logs.Default.Info($"CydaLio finished");
                return retCode;
            }
            catch (Bootstrapper.HelpRequestedException)
            {
                // A help request still ends with RetCodeFailure.
                PrintHelp();
                return RetCodeFailure;
            }
            catch (Exception)
            {
                // Any other exception propagates to Program.Main, which prints it.
                throw;
            }
        }

        /// <summary>
        /// Works on a copy, so the real arguments keep the password. "--password abc" logs as
        /// "--password ***" and "--password=abc" as "--password=***", while a trailing "--password"
        /// with no value is left as is.
        /// </summary>
        private static string MaskSecrets(string[] args)
        {
            var masked = args.ToArray();
            for (var i = 0; i < masked.Length; i++)
            {
                // The pre-increment skips the masked value, so it is not tested as an option
                // itself.
                if (masked[i] == "--password" && i + 1 < masked.Length) masked[++i] = "***";
                else if (masked[i]?.StartsWith("--password=") == true) masked[i] = "--password=***";
            }
            return String.Join(" ", masked);
        }

        private int Execute(string[] args)
        {
            PrintVersion();

            // With no arguments, help is shown and no feature is created.
            if (args.Length < 1)
            {
                PrintHelp();
                return RetCodeFailure;
            }

            try
            {
                var feature = CreateFeature(args);
                Logs.Default.Debug($"Executing {feature.FeatureName} ({feature.GetType()})...");
                feature.Execute();
                Logs.Default.Debug($"Executed {feature.FeatureName} ({feature.GetType()})");

                return RetCodeSuccessCustom ?? RetCodeSuccess;
            }
            catch (CommandLineException ex)
            {
                // Argument errors also print help, while other exceptions print only a short
                // message.
                var msg = ExceptionFormatter.FormatShort(ex);
                Console.Error.WriteLine("Command line argument parsing error:" + Environment.NewLine + msg + Environment.NewLine + "Command execution has been stopped.");
                PrintHelp();
                return RetCodeFailure;
            }
            catch (Exception e)
            {
                var errorStr = ExceptionFormatter.FormatShort(e);
                Console.Error.WriteLine($"Command failed. " + errorStr);
                return RetCodeFailure;
            }
            finally 
            {
                // Runs after success and failure alike. The APhy transport and SDK are released
                // only when the SDK reports it was initialised, and the transport is cleared
                // before privito_aphy_destroy.
                RifTransport.Clear();

                EthernetManager.Instance.StopDispatcher();

                if (APhySdk.Initialized)
                {                    
                    APhyAppTransport.Clear();

                    APhySdk.privito_aphy_destroy();
                }
            }
        }

        private void PrintVersion()
        {
            Console.WriteLine("CydaLio " + Version.ToString(4) + " version");
        }

        private void PrintHelp()
        {
            Console.WriteLine(Help);
        }

        public Feature CreateFeature(string[] args)
        {
            FeatureParameters arguments;
            // An extension is considered only when TryParseParameters fails, so a name that parses
            // as a command always runs the built-in feature.
            if (CommandResolver.TryParseParameters(args, out arguments))
            {
                // Several ids map to one feature class. Each feature receives this app and the
                // parsed arguments, which include the command id.
                switch (arguments.Command)
                {
                    case CommandId.VcpGet:
                    case CommandId.VcpGetP:
                    case CommandId.VcpSet:
                    case CommandId.VcpReadReg:
                    case CommandId.VcpWriteReg:
                    case CommandId.VcpEpr:
                        return new VcpExchangeFeature(this, arguments);
                    case CommandId.VcpEprWait:
                        return new VcpEpromWaitFeature(this, arguments);
                    case CommandId.VcpErase:
                    case CommandId.VcpEraseSmart:
                        return new VcpEraseFeature(this, arguments);
                    case CommandId.VcpBurn:
                    case CommandId.VcpBurnSmart:
                    case CommandId.VcpVerify:
                    case CommandId.VcpLoad:
                    case CommandId.IramWrite:
                        return new VcpFlashImageFeature(this, arguments);
                    case CommandId.DscErase:
                    case CommandId.DscBurn:
                    case CommandId.DscVerify:
                        return new DscFeature(this, arguments);
                    case CommandId.Raw:
                        return new RawFeature(this, arguments);
                    case CommandId.VcpDump:
                    case CommandId.VcpFullDump:
                        return new VcpDumpFeature(this, arguments);
                    case CommandId.DbgWrite:
                        return new DbgWriteFeature(this, arguments);
                    case CommandId.DbgRead:
                        return new DbgReadFeature(this, arguments);
                    case CommandId.Ports:
                        return new PortsFeature(this, arguments);
                    case CommandId.XmlDiff:
                        return new XmlDiffFeature(this, arguments);
                    case CommandId.Run:
                        return new ScriptRunFeature(this, arguments);
                    case CommandId.RunAuto:
                        return new RunAutoFeature(this, arguments);
                    case CommandId.CodeGen:
                        return new CodeGenFeature(this, arguments);
                    case CommandId.Server:
                        return new RunServerCommandFeature(this, arguments);
                    case CommandId.UptCreate:
                        return new UptCreateFeature(this, arguments);
                    case CommandId.APhy:
                        return new APhyExchangeFeature(this, arguments);
                    case CommandId.APhyErase:
                        return new APhyEraseFeature(this, arguments);
                    case CommandId.APhyBurn:
                    case CommandId.APhyVerify:
                    case CommandId.APhyLoad:
                        return new APhyFlashImageFeature(this, arguments);
                    case CommandId.AcmpRead:
                        return new AcmpReadFeature(this, arguments);
                    case CommandId.AcmpWrite:
                        return new AcmpWriteFeature(this, arguments);
                    case CommandId.AcmpWriteVerify:
                        return new AcmpWriteVerifyFeature(this, arguments);
                    case CommandId.AcmpVerify:
                        return new AcmpFlashImageFeature(this, arguments);
                    case CommandId.Test:
                        return new TestFeature(this, arguments);
                    // A command that parses but has no case here throws ArgumentException, which
                    // Execute reports as a plain failure rather than a parse error.
                    default: throw new ArgumentException($"Command '{arguments.Command}' was not recognized");
                }
            }            
            else if(args.Length != 0 && File.Exists(Path.Combine(ExtensionsPath, args[0] + ".vcs")))
            {                
                // The script file must be ExtensionsPath/name.vcs, and the extension receives the
                // remaining arguments. For example, "build a b" gives the name build with {a, b}.
                return new ExtensionFeature(this, args[0], args.Skip(1).ToArray());
            }
            else
            {                
                // CommandLineException makes Execute show help as well.
                throw new CommandLineException("Unknown CydaLio Command or Extension");
            }
        }

        public CSharpScriptCompiler CreateCSharpScriptCompiler()
        {
            return new CSharpScriptCompiler();
        }
    }
}
