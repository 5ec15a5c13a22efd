/*
 * Represents one script editor tab. BaseContent holds the last loaded or saved text and Content
 * holds the current text. Their difference drives both the "*" marker in TabName and the
 * unsaved-changes prompt in CanClose. Save writes Content to FilePath, makes it the new
 * BaseContent and records the path in the recent scripts setting. SaveAs first asks the user for a
 * path and renames the tab. The commands delegate tab selection and closing to the owning
 * ScriptingViewModel.
 */
using System.IO;
using System.Windows.Input;
using Tools.Common.Settings;
using Tools.Mvvm;
using Tools.Scripting;
using Privito.Common.Notifying;

namespace ValUE.ViewModels
{
	/// <summary>
	/// Tab for *.vcs files
	/// </summary>
	public class ScriptingTabViewModel : ViewModelBaseExtended, IScriptViewer
	{
		#region Constructors

		public ScriptingTabViewModel(ScriptingViewModel container, string name, string content)
		{
			TabName = name;
			BaseContent = content;
			Content = content;
			_container = container;
		}

		#endregion Constructors

		public bool IsReadOnly { get; set; }

		#region Files

		private string _filePath;
		public string FilePath
		{
			get { return _filePath; }
			set { SetProperty(ref _filePath, value); }
		}

		private string _tabName;
		public string TabName
		{
			get
			{
				// For example, a tab named "a.vcs" with edited content shows as "a.vcs*".
				if (HasChanges())
				{
					return _tabName + "*";
				}
				else
				{
					return _tabName;
				}
			}
			set { SetProperty(ref _tabName, value); }
		}

		public string TabNameWithoutChangesMarker => _tabName;

		private string _baseContent;
		public string BaseContent
		{
			get { return _baseContent; }
			set { SetProperty(ref _baseContent, value); }
		}

		private string _content;
		public string Content
		{
			get { return _content; }
			set
			{
				if (SetProperty(ref _content, value))
				{
					// TabName is raised because its marker depends on Content.
					RaisePropertyChanged(nameof(TabName));
				}
			}
		}

		public bool HasChanges()
		{
			return BaseContent != Content;
		}

		public void SaveAs()
		{
			// The dialog proposes the tab name without the "*" marker. A cancelled dialog leaves
			// path and name untouched.
			var path = DialogBox.ShowSaveFileDialog("Privito Scripts (*.vcs)|*.vcs", TabNameWithoutChangesMarker);
			if (string.IsNullOrEmpty(path)) return;
			FilePath = path;
			TabName = Path.GetFileName(path);
			Save();
		}

		/// <summary>
		/// Requires FilePath to be set. BaseContent is updated only after the write succeeds, so a
		/// failed write keeps the tab marked as changed.
		/// </summary>
		public virtual void Save()
		{
			System.IO.File.WriteAllText(FilePath, Content);
			BaseContent = Content;
			RaisePropertyChanged(nameof(TabName));
			SettingManager.GetSetting<RecentScriptsSetting>().AddRecentScript(FilePath);
		}

		/// <summary>
		/// With no changes, or when the user answers NotOk, the tab may close and edits are
		/// discarded. Cancel keeps it open. Ok saves first, and returns false if SaveAs leaves no
		/// path.
		/// </summary>
		public bool CanClose()
		{
			if (HasChanges())
			{
				switch (DialogBox.Confirm("You have unsaved changes on " + TabNameWithoutChangesMarker + " tab.\n" +
											"Do you want to save it?", DialogButtons.OkNotOkCancel))
				{
					case DialogResult.Cancel:
						return false;

					case DialogResult.Ok:
						if (string.IsNullOrEmpty(FilePath))
						{
							SaveAs();
							if (string.IsNullOrEmpty(FilePath)) return false;
						}
						Save();
						break;
				}
			}
			return true;
		}

		#endregion Files

		#region Commands

		public ICommand SelectCommand { get => new RelayCommand(() => _container.SelectTab(this)); }

		public ICommand CloseCommand { get => new RelayCommand(() => _container.CloseTab(this)); }

		public ICommand CloseAllCommand { get => new RelayCommand(() => _container.CloseAllTabs()); }

		public ICommand CloseAllButThisCommand { get => new RelayCommand(() => _container.CloseAllButThisTab(this)); }

		#endregion Commands

		#region Private

		private ScriptingViewModel _container;

		#endregion Private
	}
}
