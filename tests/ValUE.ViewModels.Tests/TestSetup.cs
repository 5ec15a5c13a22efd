using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Privito.Common.Notifying;
using ValUE.Common.Settings;
using ValUE.ViewModels;

// The view models keep their state in statics (settings, GuiFramework), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValUE.ViewModels.Tests
{
    internal static class TestSetup
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "ValUE.ViewModels.Tests." + Environment.ProcessId);

        /// <summary>
        /// Settings go to a temporary folder; then ValUE starts as its App starts it, with a GUI
        /// seam that runs UI calls in place and dialogs that save to the temporary folder and answer
        /// Yes to Yes/No questions.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("APPDATA", ConfigHome);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(ConfigHome, true);
            // The settings the start loads: a discovery cycle every second, which leaves every serial
            // port alone (other test runs' stand-in chips) until a StandInChip includes its own.
            ValUESettings.DiscoveryInterval = 1000;
            ValUESettings.ExcludedComPorts = Enumerable.Range(0, 256).Select(x => (uint)x).ToArray();
            ValUESettings.Save();
            Start();
        }

        internal static void Start() => Bootstrapper.Init(new InlineGuiFramework(), new TempFolderDialogBox());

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

        private class TempFolderDialogBox : IDialogBox
        {
            public DialogResult Show(DialogBoxArgs args, out object value)
            {
                value = Path.Combine(ConfigHome, Path.GetFileName(args.DefaultValue?.ToString() ?? ""));
                return args.Buttons == DialogButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
            }

            public Task<(DialogResult, object)> ShowFromContextMenuAsync(DialogBoxArgs args) => throw new NotSupportedException();
        }
    }
}
