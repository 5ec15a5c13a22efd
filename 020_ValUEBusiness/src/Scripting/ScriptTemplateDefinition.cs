/*
 * Wraps one C# script template. The raw text is compiled with CSharpScriptCompiler, and the
 * outcome is kept as either a compilation or an error. Metadata built from defaults plus the
 * compiled script's attributes then feeds a PluginConfig, which decides which chips or online
 * tools the template applies to. The constructor runs Load, so a definition is compiled as soon as
 * it is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Tools.Scripting;
using ValUE.Business.Plugins;
using ValUE.Common.Logging;
using Privito.Common.Threading;
using Privito.Discovering;

namespace ValUE.Business.Scripting
{
    public class ScriptTemplateDefinition
    {
        ThreadSafeGuard _loadGuard = new ThreadSafeGuard();

        public string Name { get; }
        public string ContentRaw { get; }
        public string Content { get; }

        public MetadataPropertyCollection Metadata { get; } = new MetadataPropertyCollection();

        public PluginConfig Config { get; } = new PluginConfig();

        private List<string> _warnings = new List<string>();
        public IEnumerable<string> Warnings => Config.Warnings.Concat(_warnings);

        public ScriptTemplateDefinition(string name, string content)
        {
            Name = name;
            ContentRaw = content;
            // Content drops every line matching a [Metadata(...)] attribute, but compilation still
            // uses ContentRaw.
            Content = ClearContent(content);
            Load();
        }

        string ClearContent(string content)
        {
            var builder = new StringBuilder();
            foreach (var line in content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
            {
                if (!Regex.IsMatch(line, @"\[Metadata\(.*\)\]"))
                    builder.AppendLine(line);
            }
            return builder.ToString().Trim();
        }

        public ScriptCompilation Compilation { get; private set; }

        public Exception LoadError { get; private set; }

        /// <summary>
        /// This is true after either a successful compile or a recorded error; IsValid additionally
        /// requires that there was no error.
        /// </summary>
        public bool IsLoaded => Compilation != null || LoadError != null;

        public bool IsValid => IsLoaded && LoadError == null;

        public void Load()
        {
            // When TryLock fails, Load does nothing. The guard is released in finally, so the
            // metadata and config refresh below run outside it.
            if (_loadGuard.TryLock())
            {
                try
                {
                    CSharpScriptCompiler compiler = new CSharpScriptCompiler();
                    Compilation = compiler.Compile2(new string[] { ContentRaw }, new ScriptContext());
                    LoadError = null;
                }
                catch (Exception e)
                {
                    Compilation = null;
                    LoadError = e;
                }
                finally
                {
                    _loadGuard.Unlock();
                }

                UpdateMetadata();
                Config.Update(Metadata);
                if (LoadError != null)
                {
                    Logs.Default.Error($"Script template {Name} loaded with error: {LoadError.Message}");
                }
            }
        }
        public bool AppliesTo(IChipConnection chip)
        {
            // An edition mismatch excludes the template for every chip. A template at Level None
            // applies to any chip; otherwise the template must be chip level and match both the
            // family and the port protocol.
            if (!Config.MatchesEdition)
            {
                return false;
            }

            if (Config.Level == PluginLevel.None)
            {
                return true;
            }

            return Config.IsChipLevel && Config.MatchesFamily(chip.Family) && Config.MatchesProtocol(chip.PortConnection.Protocol);
        }
        public bool AppliesToOnlineTools()
        {
            if (!Config.MatchesEdition)
            {
                return false;
            }

            return Config.Level == PluginLevel.None || Config.IsOnlineToolsLevel;
        }
        void UpdateMetadata()
        {
            // Defaults are added first and attributes from the compiled default script after them.
            // With no compilation only the defaults remain, so a template that failed to compile
            // still has a Title and Level None.
            Metadata.Clear();
            Metadata.Add("Type", "Actions");
            Metadata.Add("Title", Name);
            Metadata.Add("Level", "None");
            if (Compilation != null)
            {
                Metadata.AddFromAttributes(Compilation.DefaultScript.Type);
            }
        }
    }
}
