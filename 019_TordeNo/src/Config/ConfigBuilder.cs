/*
 * Turns an XML config file into a TordeNoConfig and writes one back. Build reads the root
 * element's children into a name-to-text dictionary, loads it into a ConfigFrame with Set, and
 * hands the frame to MakeConfig. MakeConfig parses each frame value into the typed config and
 * keeps the frame as Context, so later overrides can change it and rebuild. Save serializes
 * Context through ConfigFrame.ToXml, so only options marked for file scope reach disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Privito.Common.Logging;

namespace TordeNo.Config
{
    /// <summary>
    /// Configuration builder
    /// </summary>
    public class ConfigBuilder
    {
        public ConfigBuilder()
        {
        }

        /// <summary>
        /// With no path the frame keeps only its constructor state, so every typed value comes from
        /// the metadata defaults.
        /// </summary>
        public TordeNoConfig Build(string configFilePath = null)
        {
            if (configFilePath != null)
            {
                var rawConfig = LoadRaw(configFilePath);
                var configFrame = new ConfigFrame();
                configFrame.Set(rawConfig);
                return MakeConfig(configFrame);
            }
            else
            {
                return MakeConfig(new ConfigFrame());
            }
        }

        public void Save(TordeNoConfig config, string filePath)
        {
            // A missing parent folder is created first. A bare file name gives an empty directory
            // path, so the file is written to the current directory.
            var directoryPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            using (var writer = new StreamWriter(filePath))
            {
                writer.Write(config.Context.ToXml());
                writer.Close();
            }
        }

        /// <summary>
        /// Each field is parsed by the option's own parser through GetOrDefault, which falls back
        /// to the default text when the frame holds null. Address and MultiInstance are not copied
        /// and can be reached only through Context.
        /// </summary>
        public TordeNoConfig MakeConfig(ConfigFrame frame)
        {
            return new TordeNoConfig()
            {
                Context = frame,
                LogLevelsConsole = frame.GetOrDefault<LogLevels>(nameof(frame.LogLevelsConsole)),
                LogLevelsFile = frame.GetOrDefault<LogLevels>(nameof(frame.LogLevelsFile)),
                LogFilePath = frame.GetOrDefault<string>(nameof(frame.LogFilePath)),
                LogFileSize = frame.GetOrDefault<int>(nameof(frame.LogFileSize)),
                LogBackupsNumber = frame.GetOrDefault<int>(nameof(frame.LogBackupsNumber)),
                DeviceResponseTimeout = frame.GetOrDefault<int>(nameof(frame.DeviceResponseTimeout)),
                I2cSlaves = frame.GetOrDefault<byte[]>(nameof(frame.I2cSlaves)),
                I2cEnabled = frame.GetOrDefault<bool>(nameof(frame.I2cEnabled)),
                EthernetEnabled = frame.GetOrDefault<bool>(nameof(frame.EthernetEnabled)),
                AcmpEnabled = frame.GetOrDefault<bool>(nameof(frame.AcmpEnabled)),
                UartWhiteList = frame.GetOrDefault<IEnumerable<string>>(nameof(frame.UartWhiteList)),
                UartBaudRates = frame.GetOrDefault<IEnumerable<string>>(nameof(frame.UartBaudRates)),
                PortsDescriptions = frame.GetOrDefault<IEnumerable<string>>(nameof(frame.PortsDescriptions)),
                Ipv4WhiteList = frame.GetOrDefault<IEnumerable<NetTools.IPAddressRange>>(nameof(frame.Ipv4WhiteList)),
            };
        }

        Dictionary<string, string> LoadRaw(string configFilePath)
        {
            using (var reader = new StreamReader(configFilePath))
            {
                var content = reader.ReadToEnd();
                var result = new Dictionary<string, string>();
                // Only direct children of the root are read, and when an element name appears
                // twice the first one wins.
                foreach (var node in XDocument.Parse(content).Root.Elements())
                {
                    var key = node.Name.LocalName;
                    if (!result.ContainsKey(key))
                    {
                        result[key] = node.Value;
                    }
                }
                return result;
            }
        }
    }
}
