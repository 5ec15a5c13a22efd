/*
 * Extends the shared AIE configuration with separate duplicate-extraction targets for HDMI input
 * and for HDMI output.
 */
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class AIEConfiguration_V4_1 : AieConfiguration
    {
        public HdmiInOutAIEExtractDuplicateMode HdmiInExtractDublicateTo { get; set; }
        public HdmiInOutAIEExtractDuplicateMode HdmiOutExtractDublicateTo { get; set; }
    }
}
