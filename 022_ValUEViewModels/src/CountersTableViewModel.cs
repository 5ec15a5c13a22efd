/*
 * Builds table rows by grouping CSI counters on RowName. Each group becomes a row named by its
 * key, in order of first appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Privito.Abstractions;
using ValUE.Business;
using ValUE.Common;
using ValUE.Common.Resources;

namespace ValUE.ViewModels
{
	public class CountersTableViewModel : ViewModelBaseExtended
	{
		#region Constructor
		public CountersTableViewModel(IEnumerable<CsiCounterViewModel> counters)
		{
			// Rows is a deferred LINQ query, so each enumeration regroups the counters and creates
			// new row objects.
			Rows = counters.GroupBy(x => x.RowName).Select(x => new CountersTableRowViewModel { Name = x.Key, Counters = x });
		}
		#endregion

		#region Properties
		public IEnumerable<CountersTableRowViewModel> Rows { get; private set; }
		#endregion

	}

	public class CountersTableRowViewModel : ViewModelBaseExtended
	{
		public String Name { get; set; }
		public IEnumerable<CounterViewModel> Counters { get; set; }
	}

}
