/*
 * Holds SPI settings for VA70xx devices as plain string properties, with a shared base class for
 * the common options and two subclasses that add their own fields.
 */
namespace ValUE.Business {

	public class va70xx_spi_common_dt_info {
		public string enable { get; set; }
		public string clk_polar { get; set; }
		public string sample_on { get; set; }
		public string fusa_support { get; set; }
		public string continous_mode { get; set; }
		public string cs_mode { get; set; }
		public string word_size { get; set; }
		public string transaction_delimiter { get; set; }
		public string fifo_threshold { get; set; }
		public string byte_order { get; set; }
	}

	/// <summary>
	/// Adds round-trip delay, read mode, second read, data-out method and chip-select pin settings
	/// to the common set.
	/// </summary>
	public class va70xx_spi_h_dt_info : va70xx_spi_common_dt_info {
		public string round_trip_delay { get; set; }
		public string read_mode { get; set; }
		public string second_read { get; set; }
		public string data_out_method { get; set; }
		public string cs_pins_to_use { get; set; }
	}

	/// <summary>
	/// Adds chip-select setup and hold times, the delay between cycles and the SPI clock frequency.
	/// </summary>
	public class va70xx_spi_p_dt_info : va70xx_spi_common_dt_info {
		public string cs_setup_time { get; set; }
		public string cs_hold_time { get; set; }
		public string delay_between_cycles { get; set; }
		public string spi_clk_freq { get; set; }
	}
}
