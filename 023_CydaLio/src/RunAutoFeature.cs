/*
 * Compiles every .vcs file in the application's folder and runs the main entry of one script with
 * the current settings' arguments. With one compiled script it runs that script at once; with
 * several, the user picks a file name from a prompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privito.Common.Notifying;
using Tools.Scripting;

namespace CydaLio {
    
    public class RunAutoFeature : Feature {

        #region Public

        public RunAutoFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters) { }

        public override void Execute() {

            var scripts = GetScripts();
            if (scripts.Count == 0) {
                Console.WriteLine("No scripts found.");
                return;
            }

            Script script = null;
            if (scripts.Count == 1)
                script = scripts[0].Item2;
            else {
                var selection = DialogBox.Prompt("Select script:", scripts.Select(x => x.Item1));
                // File names within one directory are distinct, so a name from the list matches
                // exactly one entry; a name outside the list makes Single throw.
                script = scripts.Single(x => x.Item1 == selection).Item2;
            }

            script.ExecuteMain(CydaLioSettings.Current.Args);
        }

        #endregion

        #region Private

        private List<(string, Script)> GetScripts() {
            var compiler = App.CreateCSharpScriptCompiler();
            var scripts = new List<(string, Script)>();

            foreach (var path in Directory.GetFiles(App.Location, "*.vcs")) {
                var name = Path.GetFileName(path);
                // A read or compile error only reports that file and skips it, so the count
                // checked in Execute includes only successful compiles.
                try {
                    var code = File.ReadAllText(path);
                    var script = compiler.Compile(code);
                    scripts.Add((name, script));
                    Console.WriteLine(name + " - Compiled");
                }
                catch (Exception e) {
                    Console.WriteLine(name + " - Failed: " + e.Message);
                }
            }

            return scripts;
        }

        #endregion
    }
}
