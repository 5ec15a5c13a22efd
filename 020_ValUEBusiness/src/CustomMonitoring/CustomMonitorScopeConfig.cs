/*
 * Holds one scope's settings (title, Y range, log scale, labels, legend, number format) and its
 * list of target configs; Id joins ConfigFile and Name with an underscore.
 */
using System.Collections.Generic;

namespace ValUE.Business.CustomMonitoring
{
	public class CustomMonitorScopeConfig
	{
		public const string FORMAT_DEFAULT = "G5";

		public string Name { get; set; }
		public string ConfigFile { get; set; }

		public string Id => ConfigFile + "_" + Name;
		public string Title { get; set; }
		public string Description { get; set; }
		public double? YMin { get; set; }
		public double? YMax { get; set; }
		public bool Logarithmic { get; set; }
		public bool ShowThresholdLabels { get; set; }
		public bool ShowLegend { get; set; }
		public string Format { get; set; }
		/// <summary>
		/// Null, empty or "G5" all count as the default format.
		/// </summary>
		public bool IsCustomFormat => !string.IsNullOrEmpty(Format) && Format != FORMAT_DEFAULT;

		public List<CustomMonitorTargetConfig> Targets { get; set; } = new List<CustomMonitorTargetConfig>();
	}
}
