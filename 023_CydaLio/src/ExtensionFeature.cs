/*
 * Runs a named extension by compiling "<name>.vcs" from the app's extensions folder as a C# script
 * and calling its main entry with the raw arguments.
 */
using System.IO;
using SystemCmd = System.Console;


namespace CydaLio
{
    class ExtensionFeature : Feature
    {
		public string ExtensionName { get; }
        public string[] Args { get; }

        /// <summary>
        /// Overridden because the null parameters leave no command to take a name from.
        /// </summary>
        public override string FeatureName => ExtensionName;
        
        public ExtensionFeature(CydaLioApp app, string name, string[] args) : base(app, null)
        {
            ExtensionName = name;
            Args = args;
        }

        public string ScriptPath => Path.Combine(App.ExtensionsPath, ExtensionName + ".vcs");

		public override void Execute()
		{
			SystemCmd.WriteLine($"Running CydaLio Extension \"{ExtensionName}\"...");

			var script = File.ReadAllText(ScriptPath);
			App.CreateCSharpScriptCompiler().Compile(new []{script}, new Tools.Scripting.ScriptContext()).ExecuteMain(Args);
		}
	}
}
