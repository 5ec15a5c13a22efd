/*
 * Describes one reference clock input by its name, source label and raw source, divider and
 * phandle values. It is built either from explicit data or from a device-tree node that also
 * supplies the mode and internal frequency.
 */
using System;

namespace ValUE.Business.Rclk
{
    public class RclkInputData
    {
        public uint ClkSource { get; set; }
        public uint ClkDivider { get; set; }
        public uint PHandle { get; set; }
    }

    public class RclkInput
    {
        public string Mode
        {
            get;
            private set;
        } = "A0";
        public string InternalFreqStr { get; } = "";

        public RclkInput(string sourceStr, RclkInputData data, string clockName)
        {
            ClockName = clockName;
            SourceStr = sourceStr;
            RclkInputData = data;
        }

        /// <summary>
        /// Convert.ToUInt32 throws if the node index does not fit an unsigned 32-bit value.
        /// </summary>
        public RclkInput(string sourceStr, Privito.Discovering.APhy.RclkDtNode data, string clockName) : this(sourceStr, new RclkInputData{ClkSource = Convert.ToUInt32(data.Index), ClkDivider = data.DivN, PHandle = data.Phandle}, clockName)
        {
            Mode = data.Mode;
            InternalFreq = data.InternalFreq;
            // Expressed in MHz, so an internal frequency of 25000000 becomes "25".
            InternalFreqStr = $"{InternalFreq / 1e6}";
        }

        public string ClockName { get; }
        public string SourceStr { get; }
        public RclkInputData RclkInputData { get; }
        public uint SourceId => RclkInputData.ClkSource;
        public uint Divider => RclkInputData.ClkDivider;
        public uint PHandle => RclkInputData.PHandle;
        public uint InternalFreq { get; private set; }
    }
}
