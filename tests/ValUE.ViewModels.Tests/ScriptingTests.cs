/*
 * Opens a saved script through the scripting view model and checks that the new tab is selected
 * and holds the file's text, and that the path appears in a fresh recent-scripts list.
 */
using System.IO;
using ValUE.Business;

namespace ValUE.ViewModels.Tests
{
    public class ScriptingTests
    {
        [Fact]
        public void ScriptOpensInATabAndJoinsTheRecentScripts()
        {
            var path = Path.Combine(TestSetup.ConfigHome, "Hello.vcs");
            File.WriteAllText(path, "public static int Main(string[] args) => 7;");
            var scripting = new ScriptingViewModel(Host.Instance.Connection, null, null);

            var tab = scripting.Open(path);

            Assert.Same(tab, scripting.SelectedTab);
            Assert.Equal(File.ReadAllText(path), tab.Content);
            Assert.Contains(path, new RecentScriptsViewModel().List);
        }
    }
}
