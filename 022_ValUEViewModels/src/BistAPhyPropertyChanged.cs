/*
 * Message naming an APhy BIST block view model as its source.
 */
using ValUE.Business;

namespace ValUE.ViewModels
{
	public class BistAPhyPropertyChanged
	{
		public APhyBistBlockViewModelBase Source { get; set; }
	}
}
