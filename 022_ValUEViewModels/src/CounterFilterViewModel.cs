/*
 * Named filter with a predicate over T, active by default. Setting IsActive publishes a
 * FilterStateChanged carrying this filter, but only when the value actually changes.
 */
using System;
using System.Runtime.CompilerServices;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.ViewModels
{
	public class CounterFilterViewModel<T> : ViewModelBaseExtended
	{
		public String Name { set; get; }
		public Func<T, Boolean> Condition { set; get; }

		private Boolean _isActive = true;

		public Boolean IsActive
		{
			get { return _isActive; }
			set
			{
				if (SetProperty(ref _isActive, value))
					PubSubEvents.EventAggregator.Publish(new FilterStateChanged { Entity = this });

			}
		}
	}
}
