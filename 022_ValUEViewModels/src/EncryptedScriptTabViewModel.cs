/*
 * A scripting tab type that adds no behaviour of its own: the constructor passes the container,
 * tab name and initial content straight to ScriptingTabViewModel.
 */
using Tools.Common.Settings;
using Tools.Mvvm;
using Privito.Common.Notifying;
using ScriptingViewModelNet = ValUE.ViewModels.ScriptingViewModel;

namespace ValUE.ViewModels
{
	/// <summary>
	/// Tab for editing encrypted script files
	/// </summary>
	public class EncryptedScriptTabViewModel : ScriptingTabViewModel
	{
		#region Constructors

		public EncryptedScriptTabViewModel(ScriptingViewModelNet container, string name, string content)
			: base(container, name, content)
		{
		}

		#endregion Constructors
	}
}
