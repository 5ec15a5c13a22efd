using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Privito.Common;
using Privito.Common.Notifying;
using Privito.Helpers;
using Tools.Common.Settings;
using Tools.Scripting;

namespace ValUE.ViewModels
{
    /// <summary>
    /// The scripting pane: open script tabs, and runs of a tab's script with the pane's host, port
    /// and chip connections and its form.
    /// </summary>
    public class ScriptingViewModel : ViewModelBaseExtended
    {
        private readonly HostConnection _host;
        private readonly PortConnection _port;
        private readonly ChipConnection _chip;
        private ScriptingTabViewModel _selectedTab;

        public ScriptingViewModel(HostConnection host, PortConnection port, ChipConnection chip)
        {
            _host = host;
            _port = port;
            _chip = chip;
        }

        public ObservableCollection<ScriptingTabViewModel> Tabs { get; } = new ObservableCollection<ScriptingTabViewModel>();

        public ScriptingTabViewModel SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }

        public ScriptingFormViewModel Form { get; } = new ScriptingFormViewModel();

        /// <summary>
        /// An encrypted file opens in an EncryptedScriptTabViewModel.
        /// </summary>
        public ScriptingTabViewModel Open(string path)
        {
            var content = EncDec.ReadFile(path, out var isEncrypted);
            var name = Path.GetFileName(path);
            var tab = isEncrypted ? new EncryptedScriptTabViewModel(this, name, content) : new ScriptingTabViewModel(this, name, content);
            tab.FilePath = path;
            Tabs.Add(tab);
            SelectTab(tab);
            SettingManager.GetSetting<RecentScriptsSetting>().AddRecentScript(path);
            return tab;
        }

        /// <summary>
        /// Compiles the tab's script and runs its Main; returns Main's exit code. A failure is shown
        /// to the user and gives -1.
        /// </summary>
        public int Run(ScriptingTabViewModel tab)
        {
            try
            {
                var context = new ScriptContext().WithHostPortChipForm(_host, _port, _chip, Form).WithMainFilePath(tab.FilePath);
                return new CSharpScriptCompiler().Compile(new[] { tab.Content }, context).ExecuteMain(new string[0]);
            }
            catch (Exception ex)
            {
                DialogBox.AlertError(ex.Message);
                return -1;
            }
        }

        public void SelectTab(ScriptingTabViewModel tab)
        {
            SelectedTab = tab;
        }

        /// <summary>
        /// A tab with unsaved changes asks first (ScriptingTabViewModel.CanClose) and may stay open.
        /// </summary>
        public void CloseTab(ScriptingTabViewModel tab)
        {
            if (tab.CanClose())
            {
                Tabs.Remove(tab);
                if (SelectedTab == tab)
                {
                    SelectedTab = Tabs.LastOrDefault();
                }
            }
        }

        public void CloseAllTabs()
        {
            foreach (var tab in Tabs.ToList())
            {
                CloseTab(tab);
            }
        }

        public void CloseAllButThisTab(ScriptingTabViewModel tab)
        {
            foreach (var other in Tabs.Where(x => x != tab).ToList())
            {
                CloseTab(other);
            }
            SelectTab(tab);
        }
    }
}
