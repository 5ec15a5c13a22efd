/*
 * Turns device-tree nodes into typed settings objects for PWM channels and for Rclk entries. Each
 * class overrides Parse, calls base.Parse first and then reads its own named properties. Most
 * optional properties that are absent fall back to a default such as 0, FreeRunning, disable or
 * "A0". PwmDtNodeBase holds the shared PWM fields, and SocPwmDtNode adds nothing to them.
 * AlPwmDtNode reads only an input signal, and RclkDtNode also carries an internal frequency handed
 * to its constructor.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using Privito.DeviceTree;
using Privito.Regs.APhy;

namespace Privito.Discovering.APhy
{
    #region APhyDtNodeBase(Abstract)
    public abstract class PwmDtNodeBase : APhyDtNodeBase
    {
        public ushort Id { get; protected set; }
        public PwmMode Mode { get; protected set; }
        public uint HighCycles { get; protected set; }
        public uint LowCycles { get; protected set; }
        public EnDisStateEnum Enabled { get; protected set; }

        public PwmDtNodeBase(IDtNode node) : base(node) { }

        protected override void Parse(IDtNode node)
        {
            base.Parse(node);
            // A missing reg property gives Id 0, so an absent reg and a reg of 0 cannot be told
            // apart afterwards.
            Id = node.Property("reg")?.ValueAsUShort ?? 0;
            Mode = ParsePwmMode(node.Property("mode")?.ValueAsString);
            (var high, var low) = ParseCycles(node.Property("pwm-cycles")?.ValueAsBytes);
            HighCycles = high;
            LowCycles = low;
            Enabled = ParseEnabled(node.Property("status")?.ValueAsString);
        }

        /// <summary>
        /// Only the exact string "enable" gives enable; null, empty, "disable", a different casing
        /// such as "Enable" or any other text all give disable.
        /// </summary>
        EnDisStateEnum ParseEnabled(string enabledStr)
        {
            if (string.IsNullOrEmpty(enabledStr)) return EnDisStateEnum.disable;
            switch (enabledStr)
            {
                case "disable":
                    return EnDisStateEnum.disable;
                case "enable":
                    return EnDisStateEnum.enable;
                default:
                    return EnDisStateEnum.disable;
            }
        }

        (uint highCycles,uint lowCycles) ParseCycles(byte[] cycles)
        {
            // ParseCycles writes HighCycles and LowCycles itself as well as returning them, so the
            // assignments in Parse store the same values again.
            if(cycles == null)
            {
                HighCycles = 0x00;
                LowCycles = 0x00;
            }
            else
            {
                // The reader takes the first eight bytes: bytes 0-3 become the high count and
                // bytes 4-7 the low count, and any further bytes are ignored.
                ByteReader reader = new ByteReader(cycles);
                HighCycles = reader.ReadUInt32();
                LowCycles = reader.ReadUInt32();
            }
            return (HighCycles, LowCycles);
        }
        /// <summary>
        /// Null, empty and unrecognised mode strings all fall back to FreeRunning, the same result
        /// as an explicit "free-running".
        /// </summary>
        PwmMode ParsePwmMode(string pwmStr)
        {
            if (string.IsNullOrEmpty(pwmStr)) return PwmMode.FreeRunning;
            switch (pwmStr)
            {
                case "one-shot":
                    return PwmMode.OneShot;
                case "free-running":
                    return PwmMode.FreeRunning;
                case "gated-run":
                    return PwmMode.GatedRun;
                default:
                    return PwmMode.FreeRunning;
            }
        }
    }
    #endregion APhyDtNodeBase(Abstract)

    public class SocPwmDtNode : PwmDtNodeBase
    {
        public SocPwmDtNode(IDtNode node) : base(node) { }

        protected override void Parse(IDtNode node)
        {
            base.Parse(node);
        }
    }
    public class AlPwmDtNode : APhyDtNodeBase
    {
        public ushort InputChannelSignal { get; protected set; }

        public AlPwmDtNode(IDtNode node) : base(node) { }

        protected override void Parse(IDtNode node)
        {
            base.Parse(node);
            // A missing input-channel-signal property gives 0.
            InputChannelSignal = node.Property("input-channel-signal")?.ValueAsUShort ?? 0;
        }
    }
    public class RclkDtNode : APhyDtNodeBase
    {
        public byte Index { get; private set; }
        public string SourceStr { get; private set; }
        public uint DivN { get; private set; }
        public uint Phandle { get; private set; }
        public string Mode { get; private set; }
        public uint InternalFreq { get; private set; }


        /// <summary>
        /// InternalFreq comes from the caller rather than from the node, and it is assigned only
        /// after the base constructor has finished.
        /// </summary>
        public RclkDtNode(IDtNode node, uint rclkInternalFreq) : base(node)
        {
            InternalFreq = rclkInternalFreq;
        }

        protected override void Parse(IDtNode node)
        {
            base.Parse(node); //to get NameStr

            // reg and phandle are read without the null-conditional used for the other properties,
            // so the node is expected to carry both.
            Index = node.Property("reg").ValueAsByte;
            SourceStr = node.Property("clk-source")?.ValueAsString ?? string.Empty;
            // An absent sys-clk-div-n gives DivN 0, and an absent rclk-mode gives Mode "A0".
            DivN = (uint?)node.Property("sys-clk-div-n")?.ValueAsUint ?? 0;
            Phandle = node.Property("phandle").ValueAsUint;
            Mode = node.Property("rclk-mode")?.ValueAsString ?? "A0";
        }
    }
}
