/*
 * Singleton that finds embedded '.vcs' resources in the assembly holding CSharpScriptCompiler,
 * builds a ScriptTemplateDefinition from each, and exposes them as a copied array.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Tools.Scripting;
using Privito.Common.Threading;

namespace ValUE.Business.Scripting
{
    public class ScriptTemplateManager
    {
        private static readonly ScriptTemplateManager _instance = new ScriptTemplateManager();
        public static ScriptTemplateManager Instance => _instance;

        List<ScriptTemplateDefinition> _definitions = new List<ScriptTemplateDefinition>();
        ThreadSafeGuard _loadGuard = new ThreadSafeGuard();

        ScriptTemplateManager()
        { }

        public IEnumerable<ScriptTemplateDefinition> TemplateDefinitions => _definitions.ToArray();

        public void LoadTemplates()
        {
            // The guard is not released in this method, so only the first call whose TryLock
            // succeeds adds definitions.
            if (_loadGuard.TryLock())
            {
                var myAssembly = typeof(CSharpScriptCompiler).Assembly;
                foreach (var name in myAssembly.GetManifestResourceNames().Where(x => x.EndsWith(".vcs")))
                {
                    StreamReader reader = new StreamReader(myAssembly.GetManifestResourceStream(name));
                    // Takes the second-to-last dot-separated segment as the name; for example,
                    // 'Tools.Scripting.Templates.Reset.vcs' gives 'Reset'.
                    var sname = name.Split('.').Reverse().Skip(1).Take(1).FirstOrDefault();
                    var script = reader.ReadToEnd();

                    ScriptTemplateDefinition definition = new ScriptTemplateDefinition(sname, script);
                    definition.Load();
                    _definitions.Add(definition);
                }
            }
        }
    }
}
