/*
 * Exposes the recent-scripts list, read from the settings manager on every access. It raises
 * change notifications for all three properties whenever a SettingChangedEvent for
 * RecentScriptsSetting arrives, so bindings re-read the current list.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Common.PubSubEvents;
using Tools.Common.Settings;

namespace ValUE.ViewModels
{
	public class RecentScriptsViewModel : ViewModelBaseExtended
	{
		public RecentScriptsViewModel()
		{
			EventAggregator.Subscribe<SettingChangedEvent>(
				e => e.Setting is RecentScriptsSetting,
				e =>
				{
					RaisePropertyChanged(nameof(List));
					RaisePropertyChanged(nameof(Any));
					RaisePropertyChanged(nameof(IsVisible));
				});
		}

		public IEnumerable<string> List => SettingManager.GetSetting<RecentScriptsSetting>().RecentScripts;
		public bool Any => List.Any();
		/// <summary>
		/// Same value as Any; both are recomputed from the setting on each read.
		/// </summary>
		public bool IsVisible => List.Any();
	}
}
