using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Privito.Common.PubSubEvents;
using ValUE.ViewModels;

// The view models keep their state in statics (settings, GuiFramework), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValUE.ViewModels.Tests
{
    internal static class TestSetup
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "ValUE.ViewModels.Tests." + Environment.ProcessId);

        /// <summary>
        /// Settings go to a temporary folder, and the GUI seam runs UI calls in place, and
        /// events go through the bus a ValUE program sets up.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("APPDATA", ConfigHome);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(ConfigHome, true);
            GuiFramework.Configure(new InlineGuiFramework());
            EventAggregator.Configure(new DefaultEventAggregator());
        }

        private class InlineGuiFramework : IGuiFramework
        {
            public object ResolveView(object data) => null;
            public string ResolveAsset(string path) => path;
            public Task<string> ShowFolderBrowserDialogAsync(string startFolder) => Task.FromResult<string>(null);
            public bool? ShowDialog<TViewModel>(TViewModel vm) => null;
            public void SetClipboardData(string data) { }
            public void InvokeUI(Action action) => action();
            public Task InvokeUIAsync(Action action) { action(); return Task.CompletedTask; }
            public Task InvokeUIAsync(int priority, Action action) => InvokeUIAsync(action);
            public void PlaySuccessSound() { }
            public void PlayFailureSound() { }
        }
    }
}
