/*
 * Converts a TBA logging setup to and from a flat byte layout. Fixed fields for source, test bus,
 * window size and trigger come first, followed by three optional sections, each introduced by a
 * flag or count byte. Serialize writes that leading byte even when a section is absent, and
 * Deserialize reads the bytes back in the same order, so the two methods must be changed together.
 */
namespace ValUE.Business
{
	using System.Collections.Generic;
	using System.Linq;
	using Privito.Common.Bytes;
	using ValUE.Business.Hif;

	public class TbaLoggingConfiguration {

		#region Public Properties
		public TbaSource TbaSource { get; set; }
		public byte TestBusSelect { get; set; }
		public uint WindowSize { get; set; }

		public TrigType TrigType { get; set; }
		public ushort TrigLocation { get; set; }

		public DspTriggerCfg DspTriggerCfg { get; set; }
		public DspTriggerDescriptor[] DspTriggerDescriptor { get; set; }

		public PcsCfg PcsCfg { get; set; }
		#endregion



		#region Public Methods
		/// <summary>
		/// With every optional section null the result is 12 bytes: source, test bus, four
		/// window-size bytes, trigger type, two trigger-location bytes, then three zero bytes for
		/// the missing DSP config, descriptor count and PCS config.
		/// </summary>
		public byte[] Serialize() {
			var list = new List<byte>();

			list.Add((byte)TbaSource);
			list.Add(TestBusSelect);
			// Reversing BitConverter's output puts multi-byte fields most significant byte first
			// on a little-endian host; every numeric field below is written the same way.
			list.AddRange(System.BitConverter.GetBytes(WindowSize).Reverse());

			list.Add((byte)TrigType);
			list.AddRange(System.BitConverter.GetBytes(TrigLocation).Reverse());

			if (DspTriggerCfg != null) {
				list.Add(1);
				list.AddRange(System.BitConverter.GetBytes(DspTriggerCfg.DecimationFactor).Reverse());
				list.Add(DspTriggerCfg.TrigSrc);
				list.Add(DspTriggerCfg.MaskIsAnd);
			} else {
				list.Add(0);
			}

			if (DspTriggerDescriptor != null) {
				// The length is cast to a byte, so the count takes a single byte and the loop
				// writes exactly that many descriptors.
				var NbTrigStr = (byte)DspTriggerDescriptor.Length;
				list.Add(NbTrigStr);

				for (int i = 0; i < NbTrigStr; i++) {
					list.AddRange(System.BitConverter.GetBytes((ushort)DspTriggerDescriptor[i].TrigStr).Reverse());
					list.AddRange(System.BitConverter.GetBytes(DspTriggerDescriptor[i].Threshold).Reverse());
					list.AddRange(System.BitConverter.GetBytes(DspTriggerDescriptor[i].Polarity).Reverse());
					list.AddRange(System.BitConverter.GetBytes(DspTriggerDescriptor[i].ConsegTrig).Reverse());
				}
			} else {
				list.Add(0);
			}

			if (PcsCfg != null) {
				list.Add(1);
				list.Add(PcsCfg.PcsTb);
			} else {
				list.Add(0);
			}

			return list.ToArray();
		}

		/// <summary>
		/// Returns an instance of this class from byte array.
		/// </summary>
		/// <param name="data">
		/// The data to convert.
		/// </param>
		/// <returns>An instance of this class.</returns>
		public static TbaLoggingConfiguration Deserialize(byte[] data) {
			ByteReader reader = new ByteReader(data);

			TbaSource TbaSrc = (TbaSource)reader.ReadByte();
			byte TbSel = (byte)reader.ReadByte();
			uint WinSize = (uint)reader.ReadUInt32();

			TrigType TrigType = (TrigType)reader.ReadByte();
			ushort TrigLoc = (ushort)reader.ReadUInt16();

			DspTriggerCfg DspSpecific = null;
			DspTriggerDescriptor[] DspDescriptors = null;
			PcsCfg PcsSpecific = null;


			// A flag of 1 means a decimation factor, trigger source and mask byte follow; any
			// other value means no DSP section was written and nothing more is read for it.
			if (reader.ReadByte() == 1) {
				ushort DecFact   = (ushort)reader.ReadUInt16();
				byte TrigSrc     = (byte)reader.ReadByte();
				byte TrigMask_IS = (byte)reader.ReadByte();
				DspSpecific = new DspTriggerCfg {
					DecimationFactor = DecFact,
					TrigSrc = TrigSrc,
					MaskIsAnd = TrigMask_IS
				};
			}

			byte NbTrigStr = (byte)reader.ReadByte();
			// Only counts from 1 to 3 are read as descriptors; for any other count no descriptor
			// bytes are consumed, the property stays null and the next byte is taken as the PCS
			// flag.
			if (NbTrigStr >= 1 && NbTrigStr <= 3) {
				var list = new List<DspTriggerDescriptor>();
				for (int i = 0; i < NbTrigStr; i++) {
					TrigStr TrigStr    = (TrigStr)reader.ReadUInt16();
					uint Threshold     = (uint)reader.ReadUInt32();
					ushort Polarity    = (ushort)reader.ReadUInt16();
					uint ConsegTrig    = (uint)reader.ReadUInt32();
					DspTriggerDescriptor trigger = new DspTriggerDescriptor {
						TrigStr = TrigStr,
						Threshold = Threshold,
						Polarity = Polarity,
						ConsegTrig = ConsegTrig
					};
					list.Add(trigger);
				}
				DspDescriptors = list.ToArray();
			}

			byte HasPcs = (byte)reader.ReadByte();
			// The PCS byte is read only when the source is Link, the test bus select is 25 and the
			// flag is 1; otherwise the PcsCfg stays null and any PCS byte written by Serialize is
			// left unread.
			if(TbaSrc == TbaSource.Link && TbSel == 25 && HasPcs == 1) {
				byte PcsTb = (byte)reader.ReadByte();
				PcsSpecific = new PcsCfg {
					PcsTb = PcsTb
				};
			}

			return new TbaLoggingConfiguration {
				TbaSource = TbaSrc,
				TestBusSelect = TbSel,
				WindowSize = WinSize,
				TrigType = TrigType,
				TrigLocation = TrigLoc,
				DspTriggerCfg = DspSpecific,
				DspTriggerDescriptor = DspDescriptors,
				PcsCfg = PcsSpecific
			};
		}
		#endregion
	}
}
