/*
 * Adds two HDMI-to-I2S extraction mode settings to the shared AIE configuration.
 */
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class AIEConfiguration_V4_0 : AieConfiguration
    {
        public AieExtractionMode HdmiExtractToI2sInTa { get; set; }
        public AieExtractionMode HdmiExtractToI2sOutPins { get; set; }
    }
}
