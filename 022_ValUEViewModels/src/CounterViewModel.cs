/*
 * Base view model for a counter, exposing the counter's name as both Name and Id. Value reads as
 * "N/A" while it is null, and setting it raises change notification.
 */
using ValUE.Business;
using ValUE.Common;
using ValUE.Common.Resources;

namespace ValUE.ViewModels
{
	public class CounterViewModel : ViewModelBaseExtended
	{
		#region Public Members

		public Counter Counter { get; }

		private object _value;

		#endregion

		public CounterViewModel(Counter counter)
		{
			Counter = counter;
		}

		#region Properties

		public string Name{ get { return Counter.Name; } }
		public virtual string Id { get { return Name; } }
		public object Value
		{
			get { return _value ?? "N/A"; }
			set { SetProperty(ref _value, value); }
		}

		#endregion
	}
}
