/*
 * Builds a register write as one transaction. It starts with an R&D permission set, then for each
 * page of up to 50 registers it sets their addresses and then their values. Both arrays are split
 * from the same page, so address i and value i belong to the same register.
 */
using System.Linq;
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Hif
{
	public class WriteRegistersTransaction : LeafTransaction
	{
		private readonly int PageSize = 50;

		public WriteRegistersTransaction(Reg[] registers, IFirmware firmware)
		{
			Firmware = firmware;

			Registers = registers;

			// Allow switch to R&D channel and make it ready for writing to registers.
			Set(new RnDPermissionLeaf());

			for (var pageIndex = 0; pageIndex < PageCount; pageIndex++)
			{
				var registersToSend = Registers
					.Skip(pageIndex * PageSize)
					.Take(PageSize)
					.ToArray();

				uint[] addresses = registersToSend.Select(x => x.Address).ToArray();
				uint[] datas = registersToSend.Select(x => x.Value).ToArray();

				var addressLeaf = new MultiregAddressLeaf(addresses, Firmware);
				var dataLeaf = new MultiregDataLeaf();
				dataLeaf.Init(addresses, datas);
				Set(addressLeaf);
				Set(dataLeaf);
			}
		}

		public Reg[] Registers { get; private set; }

		/// <summary>
		/// Same paging as reads: for example, 75 registers give 75 / 50 + 1 = 2 pages of 50 and 25.
		/// </summary>
		private int PageCount => Registers.Length / PageSize + 1;
	}
}
