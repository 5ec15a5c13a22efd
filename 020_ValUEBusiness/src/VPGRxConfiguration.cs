/*
 * Pattern generator settings for the receive side of a CSI port.
 */
using System.Linq;
using Privito.Communication;
using Privito.Helpers;
using Privito.Abstractions;

namespace ValUE.Business
{
	public class VpgRxConfiguration : VpgConfigurationBase
	{
		public VpgRxConfiguration(CsiPort port)
		{
			_port = port;
		}

		public VpgRxConfiguration(CsiPort port, byte Vc, VpgPattern vpgPattern, bool isFullHd)
			: this(port)
		{
			_port = port;
			// VC is kept only if the port's routes list a source with that Id. Otherwise it
			// becomes null, for example when Vc is 3 and no source has Id 3.
			VC = (byte?)_port.VCRoutesManager.Sources.FirstOrDefault(x => x.Id == Vc)?.Id;
			Pattern = vpgPattern;
			IsFullHD = isFullHd;
		}

		public bool IsFullHD { get; set; }
	}
}
