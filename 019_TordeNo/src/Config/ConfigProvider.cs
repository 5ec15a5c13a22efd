/*
 * Holds the current TordeNoConfig and raises ConfigChanged on every assignment, including each
 * rebuild. Build loads the config file, or writes a default one when none exists, and falls back
 * to defaults on any failure. The Override methods layer command-line or key/value settings onto
 * the same ConfigFrame and rebuild the typed config from it. Validate delegates to the config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Privito.Communication.Server;
using TordeNo.Logging;

namespace TordeNo.Config
{
    public class ConfigProvider : IConfigProvider
    {
        TordeNoConfig _config;

        public ConfigProvider()
        {
        }

        public TordeNoConfig Config
        {
            get
            {
                return _config;
            }
            // The event fires even when the same instance is assigned again.
            set
            {
                _config = value;
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ConfigChanged;

        public ServerAddress ActiveServerAddress { get; set; }

        public IConfigProvider Build(string configFilePath)
        {
            try
            {
                if (File.Exists(configFilePath))
                {
                    Config = new ConfigBuilder().Build(configFilePath);
                    Logs.ConsoleWriteLine($"Configuration loaded successfully from '{configFilePath}'{Environment.NewLine}");
                }
                else
                {
                    Config = new ConfigBuilder().Build(null);
                    // If saving throws, the catch below logs a load failure and rebuilds the
                    // defaults, so the provider still ends up with a config.
                    new ConfigBuilder().Save(Config, configFilePath);
                    Logs.ConsoleWriteLine($"Default configuration saved to '{configFilePath}'{Environment.NewLine}");
                }
            }
            catch (Exception e)
            {
                Logs.ConsoleWriteLine($"Failed to load configuration from '{configFilePath}' - {e.Message}");
                Config = new ConfigBuilder().Build(null);
                Logs.ConsoleWriteLine($"Default configuration will be used {Environment.NewLine}");
            }
            return this;
        }

        public IConfigProvider Override(ConfigFrame @new)
        {
            var current = Config.Context;

            // Each property is tried on its own, so a failing option only logs a message and the
            // rest still apply.
            foreach (var property in @new.GetType().GetProperties())
            {
                try
                {
                    var value = property.GetValue(@new);
                    if (value != null)
                    {
                        var currentProperty = current.GetType().GetProperty(property.Name);

                        var currentSerialized = current.Serialize(currentProperty);
                        var newSerialized = @new.Serialize(property);
                        // Values are compared in serialized form, so an option that equals the
                        // current setting, or that serializes to empty text, is skipped and not
                        // logged. For example, log-size "20" over a current default "20" changes
                        // nothing.
                        if (!string.IsNullOrEmpty(newSerialized) && currentSerialized != newSerialized)
                        {
                            currentProperty.SetValue(current, value);
                            Logs.ConsoleWriteLine($"Option '{current.GetMetaName(property.Name)}' : '{currentSerialized}' => '{newSerialized}'");
                        }
                    }
                }
                catch (Exception e)
                {
                    Logs.ConsoleWriteLine($"Failed to set option value - {e.Message}");
                }
            }

            // The typed config is rebuilt from the modified frame, which also raises
            // ConfigChanged.
            Config = new ConfigBuilder().MakeConfig(current);
            return this;
        }

        public IConfigProvider Override(IDictionary<string, string> content)
        {
            // Set changes the shared frame in place, and an invalid bool text throws out of this
            // call before the rebuild.
            Config.Context.Set(content);
            Config = new ConfigBuilder().MakeConfig(Config.Context);
            return this;
        }

        public IConfigProvider Validate()
        {
            Config.Validate();
            return this;
        }
    }
}
