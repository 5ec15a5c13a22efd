/*
 * Shows a parameter's progress text: the constructor subscribes to progress-changed events for
 * this view model's own parameter and copies each event's Value into Value, whose setter raises
 * change notification.
 */
using System;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
	public class PluginActionParameterProgressViewModel : PluginActionParameterPresenterViewModel
	{
		private string _value = string.Empty;

		public PluginActionParameterProgressViewModel(PluginActionParameterViewModel parameter)
			: base(parameter)
		{
			Privito.Common.PubSubEvents.EventAggregator.Subscribe<ValUE.Business.PluginActionParameterProgressChangedEvent>(e => e.Parameter == this.ParameterModel.Parameter, e =>
			{
				this.Value = e.Value;
			});
		}

		public string Value
		{
			get { return _value; }
			set { SetProperty(ref _value, value); }
		}
	}
}
