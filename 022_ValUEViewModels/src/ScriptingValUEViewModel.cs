/*
 * Builds a ScriptingViewModel from host, port and chip connections. The parameterless constructor
 * uses Host.Instance with no port or chip, and the chip constructor takes the chip's own port; a
 * null host, port or chip passes a null connection.
 */
using ValUE.Business;

namespace ValUE.ViewModels
{
	public class ScriptingValUEViewModel : ScriptingViewModel
	{
		public ScriptingValUEViewModel() : this(Host.Instance, null, null)
		{
		}

		public ScriptingValUEViewModel(Chip chip) : this(Host.Instance, chip.Port, chip)
		{
		}

		/// <summary>
		/// Creates <see cref="ScriptingValUEViewModel"/> object
		/// </summary>
		public ScriptingValUEViewModel(Host host, Port port, Chip chip) : base(host?.Connection, port?.Connection, chip?.Connection)
		{
		}
	}
}
