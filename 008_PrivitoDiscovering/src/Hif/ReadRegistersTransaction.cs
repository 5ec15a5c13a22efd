/*
 * Builds a register read as one transaction. It starts with an R&D permission set, then for each
 * page of up to 50 addresses it sets the address list and gets the data leaf that was initialised
 * with the same addresses. GetRegisters collects the registers of every data leaf in page order.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
	public class ReadRegistersTransaction : LeafTransaction
	{
		private readonly int PageSize = 50;

		public ReadRegistersTransaction(uint[] targetAddresses, IFirmware firmware)
		{
			Firmware = firmware;

			Addresses = targetAddresses;

			// Allow switch to R&D channel.
			Set(new RnDPermissionLeaf());

			for (var pageIndex = 0; pageIndex < PageCount; pageIndex++)
			{
				var registersToReceive = Addresses
					.Skip(pageIndex * PageSize)
					.Take(PageSize)
					.ToArray();

				var addressLeaf = new MultiregAddressLeaf(registersToReceive, Firmware);
				var dataLeaf = new MultiregDataLeaf();
				dataLeaf.Init(registersToReceive);
				Set(addressLeaf);
				Get(dataLeaf);
			}
		}

		public uint[] Addresses { get; private set; }

		/// <summary>
		/// Integer division plus one: for example, 120 addresses give 120 / 50 + 1 = 3 pages of 50,
		/// 50 and 20.
		/// </summary>
		private int PageCount => Addresses.Length / PageSize + 1;

		public Reg[] GetRegisters() => Leaves.OfType<MultiregDataLeaf>().SelectMany(x => x.Registers).ToArray();
	}
}
