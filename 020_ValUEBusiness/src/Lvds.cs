/*
 * Holds the LVDS interface settings and derives a baud rate from the PHY mode, lane modes and
 * clocks.
 */
namespace ValUE.Business
{
	public class Lvds
	{
		public InterfaceStatus Status { get; set; }

		public bool IsEnabled => Status == InterfaceStatus.Enabled;

		public LvdsPhyMode PhyMode { get; set; }

		public LvdsLanesMode LanesMode0 { get; set; }

		public LvdsLanesMode LanesMode1 { get; set; }

		public int? Clock0 { get; set; }

		public int? Clock1 { get; set; }

		public double? BaudRate
		{
			get
			{
				if (Status != InterfaceStatus.Enabled)
				{
					return null;
				}
				// Each lane carries 7 bits per clock; for example, Single with LanesMode1 at 4 and
				// Clock1 at 75000 gives 7*4*75000/1000 = 2100. A null clock makes the result null,
				// and Dual uses only Clock1.
				int? bitRate;
				switch (PhyMode)
				{
				case LvdsPhyMode.Single:
					bitRate = 7 * LanesMode1.ToNumber() * Clock1;
					break;
				case LvdsPhyMode.Dual:
					bitRate = 7 * (LanesMode0.ToNumber() + LanesMode1.ToNumber()) * Clock1;
					break;
				case LvdsPhyMode.Twin:
					bitRate = 7 * LanesMode0.ToNumber() * Clock0 + 7 * LanesMode1.ToNumber() * Clock1;
					break;
				default:
					bitRate = null;
					break;
				}
				return bitRate / 1000.0;
			}
		}
	}
}
