/*
 * A channel endpoint bound to a chip port, with an optional numeric Id. A null Id marks it as
 * unassigned.
 */
using Privito.Communication;
using Privito.Helpers;
using Privito.Abstractions;

namespace ValUE.Business
{
	public class VirtualChannel : IVCPartner
	{
		public static VirtualChannel Disabled
		{
			// Builds a new instance on every read, so two reads are never the same reference. Its
			// Id stays null.
			get => new VirtualChannel(new ChipPort(null, 0x07, LinkType.A));
		}

		public static VirtualChannel DisabledWithPort(ChipPort port)
		{
			return new VirtualChannel(port)
			{
				Id = null
			};
		}

		public VirtualChannel(ChipPort port)
		{
			Port = port;
		}

		public VirtualChannel()
		{
			this.Port = null;
		}

		public ChipPort Port { get; protected set; }

		public int? Id { get; set; }

		/// <summary>
		/// A null Id is shown as a single space.
		/// </summary>
		public string Name => !Id.HasValue ? " " : string.Format("{0}", Id);

		public virtual string FullName => Name;

		public bool IsEnabled { get; set; }
	}
}
