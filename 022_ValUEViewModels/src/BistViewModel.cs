/*
 * Groups the BIST views for one chip port: a counters view model that starts with no counters, and
 * a configuration view model. Both are built from the port in the constructor. Name shows the
 * port's ToString text.
 */
using System.Linq;
using ValUE.Business;

namespace ValUE.ViewModels
{
	public class BistViewModel : ViewModelBaseExtended
	{
		#region Data	
		private ChipPort _aPhyPort;
		private BistCountersViewModel _counters;
		private BistConfigurationViewModel _bistConfig;
		#endregion

		#region Constructor

		public BistViewModel(ChipPort aPhyPort)
		{
			_aPhyPort = aPhyPort;
			Counters = new BistCountersViewModel(_aPhyPort, Enumerable.Empty<APhyBistCounter>());

			BistConfig = new BistConfigurationViewModel(_aPhyPort);
		}
		#endregion

		#region Properties
		public BistCountersViewModel Counters
		{
			get { return _counters; }
			set { SetProperty(ref _counters, value); }
		}

		public BistConfigurationViewModel BistConfig
		{
			get { return _bistConfig; }
			set { SetProperty(ref _bistConfig, value); }
		}

		public string Name { get { return _aPhyPort.ToString(); } }
		
		#endregion
	}
}
