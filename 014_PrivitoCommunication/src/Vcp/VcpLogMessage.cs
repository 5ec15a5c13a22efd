using Privito.Abstractions;
using Privito.Common.Converters;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// A frame for the log; the text is built only when ToString runs.
    /// </summary>
    public class VcpLogMessage
    {
        public VcpLogMessage(VcpFrame frame)
        {
            Frame = frame;
        }

        public VcpFrame Frame { get; }

        /// <summary>
        /// The chip the frame is for, when the sender knows it (renderers look its leaves up).
        /// </summary>
        public ChipType? ChipType { get; set; }
    }

    public class VcpRequestLogMessage : VcpLogMessage
    {
        public VcpRequestLogMessage(VcpFrame frame) : base(frame) { }

        public override string ToString() => "VCP Request. " + Frame.Bytes.ToHexString("");
    }

    public class VcpResponseLogMessage : VcpLogMessage
    {
        public VcpResponseLogMessage(VcpFrame frame) : base(frame) { }

        public override string ToString() => "VCP Response. " + Frame.Bytes.ToHexString("");
    }
}
