/*
 * Exposes CSI counter data for display: Id, the category and its display name, and the subcategory
 * as RowName, which the counters table groups on. Each value is read from the counter cast to
 * CsiCounter.
 */
using Privito.Abstractions;
using ValUE.Business;

namespace ValUE.ViewModels
{
	public class CsiCounterViewModel : CounterViewModel
	{
		#region Private Members

		private CsiCounter _counter;

		#endregion
        
		public CsiCounterViewModel(Counter c) : base(c)
		{
			_counter = Counter as CsiCounter;
		}

		#region Properties

		public override string Id { get { return _counter.Id; } }
		public CounterCategory Category { get { return _counter.Category; } }
		public string RowName { get { return _counter.SubCategory; } }
		public string CategoryName { get { return Category.GetDisplayName(); } }

		#endregion
	}
}
