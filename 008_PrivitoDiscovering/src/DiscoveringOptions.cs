/*
 * Holds process-wide settable defaults for discovery code: retry count and delay, a UART baud-rate
 * detection switch with its candidate rates, switches for VcpDbg and ITE discovery, and bus
 * addresses for the named devices. Every member is static, so a change is seen by every later
 * reader in the process.
 */
using Privito.Communication;

namespace Privito.Discovering {
	public static class DiscoveringOptions {
		public static int RetryCount { get; set; } = 2;

		public static int RetryDelay { get; set; } = 100;

		public static bool UartBaudRateDetectionEnabled { get; set; } = true;

		/// <summary>
		/// Starts with a single entry, the default rate from CommunicationOptions.UartBaudRates.
		/// </summary>
		public static int[] UartBaudRateDetectionList { get; set; } = new[] { CommunicationOptions.UartBaudRates.DefaultRate };

		public static bool VcpDbgDiscoveryEnabled { get; set; } = true;

		public static bool IteDiscoveryEnabled { get; set; } = false;

		public static byte AcmpAddressVa7044 = 0x28;

		/// <summary>
		/// Unlike the Va7044 address, these are nullable, so any of the four Va7031 slots can be
		/// left unset; the physical addresses below start unset.
		/// </summary>
		public static byte? AcmpAddressVa7031_0 = 0x22;
		public static byte? AcmpAddressVa7031_1 = 0x23;
		public static byte? AcmpAddressVa7031_2 = 0x24;
		public static byte? AcmpAddressVa7031_3 = 0x25;

		public static byte? AcmpPhysicalAddressVa7031_0 = null;
		public static byte? AcmpPhysicalAddressVa7031_1 = null;
		public static byte? AcmpPhysicalAddressVa7031_2 = null;
		public static byte? AcmpPhysicalAddressVa7031_3 = null;

		public static bool AcmpVa7031Ip16BitsAddressModeEnabled { get; set; } = false;
	}
}
