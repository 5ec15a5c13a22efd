/*
 * Writes a one-class C# source into the plugins folder's Actions subfolder and has the plugin
 * manager discover it. It then checks that the definition is valid and that the Add method,
 * exposed as an action, returns 42 for parameters 2 and 40.
 */
using System.IO;
using System.Linq;
using ValUE.Business.Plugins;
using ValUE.Common.Settings;

namespace ValUE.Business.Tests
{
    public class PluginTests
    {
        [Fact]
        public void DiscoveredPluginCompilesAndItsActionRuns()
        {
            var folder = Directory.CreateDirectory(Path.Combine(ValUESettings.PluginsDirectory, "Actions"));
            var path = Path.Combine(folder.FullName, "Adder.vcs");
            File.WriteAllText(path, "public class Adder { public int Add(int a, int b) => a + b; }");

            PluginManager.Instance.DiscoverPlugins();
            var definition = PluginManager.Instance.PluginDefinitions.Single(x => x.Path == path);
            // Any load error becomes the assertion message, so a compile failure shows its cause.
            Assert.True(definition.IsValid, definition.LoadError?.ToString());

            var action = new Plugin(definition).Actions.Single(x => x.Name == "Add");
            action.Parameters[0].Value = 2;
            action.Parameters[1].Value = 40;
            action.Execute();

            Assert.Null(action.ExecutionError);
            Assert.Equal(42, action.ReturnValue);
        }
    }
}
