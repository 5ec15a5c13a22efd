using System;
using Privito.Abstractions;
using Privito.Common;
using Privito.Images;
using ValUE.Common.Settings;

namespace ValUE.Business
{
    /// <summary>
    /// Describes an image for tooltips. The UPT file number fields are shown with the names the
    /// UPT file number mappings give them.
    /// </summary>
    public static class ImageDetailsFormatter
    {
        public static string FormatTooltip(BankType type, ChipFamily family, UptFileNumber number)
        {
            return string.Join(Environment.NewLine,
                $"{type.GetOfficialName()} ({family.GetOfficialName()})",
                FormatField("Setup", number.Setup, ValUESettings.UptFileNumberSetupMappings),
                FormatField("Board", number.Board, ValUESettings.UptFileNumberBoardMappings),
                FormatField("Device", number.Device, ValUESettings.UptFileNumberDeviceMappings),
                $"File version: {number.FileVersion}");
        }

        /// <summary>
        /// e.g. "Board: 21 (HDMI Tx)", or "Board: 21" when the mapping names no such value.
        /// </summary>
        private static string FormatField(string field, uint value, EnumDefinition mappings)
        {
            var name = mappings?.GetNameOrDefault(value, string.Empty);
            return string.IsNullOrEmpty(name) ? $"{field}: {value}" : $"{field}: {value} ({name})";
        }
    }
}
