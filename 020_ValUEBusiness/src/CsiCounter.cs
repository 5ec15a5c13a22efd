/*
 * A counter on a CSI port whose Id joins category, subcategory and name with dots, for example
 * "Errors.Rx.Crc".
 */
using Privito.Communication;
using Privito.Helpers;
using Privito.Abstractions;

namespace ValUE.Business
{
	public class CsiCounter : Counter
	{
		public CsiCounter(CsiPort port, string name) : base(port, name)
		{
		}

		public CounterCategory Category { get; set; }

		public string SubCategory { get; set; }

		public string Id
		{
			get
			{
				return string.Format("{0}.{1}.{2}", Category, SubCategory, Name);
			}
		}
	}
}
