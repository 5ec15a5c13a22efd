/*
 * Holds pattern generator settings per CSI port. The transmit variant is filled from defaults or
 * from a native struct read back, and ToNativeConfig packs the values into a new native struct.
 */
using System.Linq;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Helpers;
using Privito.Abstractions;

namespace ValUE.Business
{
	public abstract class VpgConfigurationBase
	{
		protected CsiPort _port;
		public VpgPattern? Pattern { get; set; }

		protected VpgConfigurationBase()
		{
		}

		public byte? VC { get; set; }
	}

	public class VpgTxConfiguration : VpgConfigurationBase
	{
		public VpgTxConfiguration(CsiPort port)
		{
			_port = port;
			InitDefaults();
		}

		public VpgTxConfiguration(CsiPort port, CyletraSnkVpgConfig_Backward nativeCfg) : this(port)
		{
			Init(nativeCfg);
		}

		public ushort HLineTime { get; set; }
		public ushort VfpLines { get; private set; }
		public ushort PacketSize { get; set; }
		public ushort FrameBlankingPeriod { get; set; }

		public CyletraSnkVpgConfig_Backward ToNativeConfig()
		{
			CyletraSnkVpgConfig_Backward cfg = new CyletraSnkVpgConfig_Backward();
			cfg.idALL = (byte)_port.Id;
			// An unset VC becomes 0 and an unset pattern becomes the default pattern, so every
			// field of the struct gets a value.
			cfg.vpg_vc_vcx = (byte)(VC ?? 0);
			cfg.vpg_orientation = (Pattern ?? default(VpgPattern)).ToByte();
			cfg.vpg_hline_time = HLineTime;
			cfg.vpg_vfp_lines = VfpLines;
			cfg.vpg_pkt_size = PacketSize;
			cfg.vpg_bk_lines = FrameBlankingPeriod;
			return cfg;
		}

		private void Init(CyletraSnkVpgConfig_Backward nativeCfg)
		{
			// A VC that the port's routes do not list as a source becomes null, which
			// ToNativeConfig later writes as 0.
			VC = (byte?)_port.VCRoutesManager.Sources.FirstOrDefault(x => x.Id == nativeCfg.vpg_vc_vcx)?.Id;
			Pattern = VpgPatternExtension.FromByte(nativeCfg.vpg_orientation);
			HLineTime = nativeCfg.vpg_hline_time;
			// VfpLines has a private setter, so only this method and InitDefaults change it.
			VfpLines = nativeCfg.vpg_vfp_lines;
			PacketSize = nativeCfg.vpg_pkt_size;
			FrameBlankingPeriod = nativeCfg.vpg_bk_lines;
		}

		private void InitDefaults()
		{
			VC = 0;
			Pattern = default(VpgPattern);
			HLineTime = 1700;
			VfpLines = 100;
			PacketSize = 0;
			FrameBlankingPeriod = 0;
		}
	}
}
