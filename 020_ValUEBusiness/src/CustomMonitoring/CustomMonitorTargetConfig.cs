using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace ValUE.Business.CustomMonitoring
{
    /// <summary>
    /// One monitored value of a custom monitor scope: where it is read from (leaf, register,
    /// A-PHY command or a script reader), which bytes and bits of the read data form the value,
    /// how it is converted (formula or script converter) and how it is shown.
    /// </summary>
    [Serializable]
    public class CustomMonitorTargetConfig
    {
        public string Name { get; set; }

        /// <summary>
        /// Position in the configuration; orders the series.
        /// </summary>
        public int Index { get; set; }

        public CustomMonitorTargetType Type { get; set; }

        public uint? Leaf { get; set; }

        public uint? Reg { get; set; }

        public ushort? APhyAppCommand { get; set; }

        /// <summary>
        /// Parameters sent with a leaf read or an A-PHY command.
        /// </summary>
        public byte[] Params { get; set; }

        /// <summary>
        /// Bytes to read.
        /// </summary>
        public int Size { get; set; } = sizeof(uint);

        public int StartByte { get; set; }

        public int StopByte { get; set; } = sizeof(uint) - 1;

        public int StartBit { get; set; } = 31;

        public int StopBit { get; set; }

        /// <summary>
        /// Written back to the target after each read to clear it; null: nothing written.
        /// </summary>
        public byte[] ClearData { get; set; }

        /// <summary>
        /// Math expression of x (the read value) and SamplingInterval.
        /// </summary>
        public string Formula { get; set; }

        public bool IsFormulaPresented => !string.IsNullOrWhiteSpace(Formula);

        public CustomMonitorHandlerInfo Converter { get; set; }

        public CustomMonitorHandlerInfo Reader { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Chart colour "#AARRGGBB"; null: automatic.
        /// </summary>
        public string Color { get; set; }

        public double? Scale { get; set; }

        public CustomMonitorLineStyle Style { get; set; }

        /// <summary>
        /// Series group shown after the chip's name.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// A value above it raises an alert; ThresholdKeepAlert: every such value, not only the
        /// first.
        /// </summary>
        public double? Threshold { get; set; }

        public bool ThresholdKeepAlert { get; set; }

        /// <summary>
        /// Averaging window in samples; null: no averaging.
        /// </summary>
        public int? Average { get; set; }

        public bool Accumulate { get; set; }

        public int SamplesOffset { get; set; }

        /// <summary>
        /// Logged but not drawn.
        /// </summary>
        public bool LogOnly { get; set; }

        /// <summary>
        /// Families the target applies to; empty: every family.
        /// </summary>
        public List<ChipFamily> Families { get; set; } = new List<ChipFamily>();

        public bool MatchesFamily(ChipFamily family) => Families == null || !Families.Any() || Families.Contains(family);

        public override string ToString() => Name;
    }
}
