/*
 * Compiles and runs a user script: the main script file and every configured source file are read
 * through FileProvider with the stored credentials, compiled together by a compiler chosen from
 * the main file's extension, and the value returned by the script's Main is handed to the
 * application as its custom success code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools.Helpers;
using Tools.Scripting;
using Privito.Helpers;

namespace CydaLio
{
    public class ScriptRunFeature : Feature
    {
        public string ScriptPath { get; }
        public string UserName { get; }
        public string Password { get; }

        /// <summary>
        /// Credentials are copied from the current settings once, here, and reused for every file
        /// read in Execute.
        /// </summary>
        public ScriptRunFeature(CydaLioApp app, FeatureParameters parameters)
            : base(app, parameters)
        {
            ScriptPath = parameters.GetFilename(ParameterId.Filename);
            UserName = CydaLioSettings.Current.UserName;
            Password = CydaLioSettings.Current.Password;
        }

        public override void Execute()
        {
            // The main script is added first, so it is element zero of the array passed to
            // Compile, followed by the sources in settings order.
            var scripts = new List<string>();
            var scriptContent = FileProvider.Read(ScriptPath, UserName, Password);
            scripts.Add(scriptContent);
            foreach (var srcFile in CydaLioSettings.Current.Sources.Select(x => Path.GetFullPath(x)))
            {
                var srcContent = FileProvider.Read(srcFile, UserName, Password);
                scripts.Add(srcContent);
            }

            ScriptCompilerBase compiler;
            // The match ignores case and the dot: "Run.VB" gives ".VB", then "vb", selecting
            // Visual Basic; any other extension, or none, uses the C# compiler.
            if (Path.GetExtension(ScriptPath).ToLower().Trim('.') == "vb")
            {
                compiler = new VisualBasicScriptCompiler();
            }
            else
            {
                compiler = App.CreateCSharpScriptCompiler();
            }

            var context = new ScriptContext()
                .WithHostPortChipForm(null, null, null, null)
                .WithMainFilePath(ScriptPath);

            var script = compiler.Compile(scripts.ToArray(), context);
            var retCode = script.ExecuteMain(CydaLioSettings.Current.Args);
            App.RetCodeSuccessCustom = retCode;
        }
    }
}
