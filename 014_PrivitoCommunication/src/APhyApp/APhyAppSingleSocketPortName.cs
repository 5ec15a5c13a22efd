using System;
using System.Linq;
using System.Text.RegularExpressions;
using Privito.Communication.APhy;

namespace Privito.Communication
{
    /// <summary>
    /// One app process on an aPhy host: <c>aphy&lt;device&gt;[@host[:udp port]]</c>. The device is
    /// the process's static device number (0 is the VA7044 app, 2..5 the VA7031 apps); a process
    /// without one is written by its name, e.g. <c>aphyPROC_FUSA</c>. Host 127.0.0.1 and the
    /// process's static UDP port are left out of the text.
    /// </summary>
    public class APhyAppSingleSocketPortName : PortName
    {
        private const string DefaultHost = "127.0.0.1";
        /// <summary>
        /// Case-insensitive, so "aphyproc_fusa" matches; TryGetProcess upper-cases the name before
        /// the enum lookup.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^aphy(?<dev>\d{1,3}|PROC_[A-Z0-9_]+)(?:@(?<host>[^@/:]+)(?::(?<port>\d{1,5}))?)?$", RegexOptions.IgnoreCase);

        public APhyAppSingleSocketPortName(string name)
        {
            var match = Pattern.Match(name ?? string.Empty);
            if (!match.Success || !TryGetProcess(match.Groups["dev"].Value, out var process)
                || (match.Groups["port"].Success && !ushort.TryParse(match.Groups["port"].Value, out _)))
            {
                throw new ArgumentException($"Invalid aPhy app single socket port name '{name}'.");
            }

            Process = process;
            // With no host, the name means the local machine at 127.0.0.1.
            Host = match.Groups["host"].Success ? match.Groups["host"].Value : DefaultHost;
            Port = match.Groups["port"].Success ? ushort.Parse(match.Groups["port"].Value) : process.ToStaticUdpPort();
        }

        public APhyAppSingleSocketPortName(CyletraProcIdEnum process, string host, ushort port)
        {
            Process = process;
            Host = host ?? DefaultHost;
            Port = port;
        }

        public CyletraProcIdEnum Process { get; }

        public string Host { get; }

        public ushort Port { get; }

        public bool IsSocketRemote => !APhyAppPortName.IsLoopback(Host);

        public override InterfaceType Interface => InterfaceType.APhyApp;

        public override string ToString()
        {
            string device;
            try
            {
                // When the lookup throws, the process name is written instead, which gives the
                // aphyPROC_ form that the parsing constructor accepts.
                device = Process.ToStaticDevice().ToString();
            }
            catch (Exception)
            {
                device = Process.ToString();
            }

            bool defaultPort;
            try
            {
                // When the port lookup throws, the port is treated as non-default and always
                // written out.
                defaultPort = Port == Process.ToStaticUdpPort();
            }
            catch (Exception)
            {
                defaultPort = false;
            }

            if (Host == DefaultHost && defaultPort)
            {
                return "aphy" + device;
            }

            return $"aphy{device}@{Host}" + (defaultPort ? string.Empty : ":" + Port);
        }

        internal static APhyAppSingleSocketPortName Parse(string name)
        {
            try
            {
                // Regex mismatches, unknown devices and out-of-range ports all yield null here.
                return name != null && Pattern.IsMatch(name) ? new APhyAppSingleSocketPortName(name) : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static bool TryGetProcess(string device, out CyletraProcIdEnum process)
        {
            if (byte.TryParse(device, out var number))
            {
                // Scans every enum value, and the first one whose static device number equals the
                // number wins; values whose lookup throws are skipped.
                foreach (CyletraProcIdEnum candidate in Enum.GetValues(typeof(CyletraProcIdEnum)))
                {
                    try
                    {
                        if (candidate.ToStaticDevice() == number)
                        {
                            process = candidate;
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // The process has no static device number.
                    }
                }

                // No process has that device number, for example "aphy7" if none uses 7.
                process = CyletraProcIdEnum.PROC_NONE;
                return false;
            }

            // Enum.TryParse also accepts numeric text, so a three-digit device such as "999",
            // which is too big for a byte, parses to value 999. The GetNames check then fails
            // because "999" is not a member name, so the lookup reports false.
            return Enum.TryParse(device.ToUpperInvariant(), out process) && process != CyletraProcIdEnum.PROC_NONE
                && Enum.GetNames(typeof(CyletraProcIdEnum)).Contains(process.ToString());
        }
    }
}
