/*
 * Holds audio insertion and extraction settings for the HDMI input and output. Subclasses add the
 * extraction fields of AIE 4.0 or AIE 4.1.
 */
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class AieConfiguration
    {
        public AieMode HdmiInMode { get; set; }
        public AieInsertionSource HdmiInInsertionSource { get; set; }
        /// <summary>
        /// Both insert-parameter objects start as new instances, so readers get a non-null value
        /// unless someone sets one to null.
        /// </summary>
        public AieInsertParams AieInInsertParams { get; set; } = new AieInsertParams();
        public byte AieInSpeakersMapping { get; set; }
        public AieMode HdmiOutMode { get; set; }
        public byte AieOutSpeakersMapping { get; set; }
        public AieInsertionSource HdmiOutInsertion { get; set; }
        public AieInsertParams AieOutInsertParams { get; set; } = new AieInsertParams();
    }

    /// <summary>
    /// For implementations of AIE of version 4.0
    /// </summary>
    public class AieConfiguration_V4_0 : AieConfiguration
    {
        /// <summary>
        /// The 4.0 layout picks extraction modes for two I2S targets. The 4.1 class has neither
        /// field and instead holds a duplicate mode for each HDMI direction.
        /// </summary>
        public AieExtractionMode HdmiExtractToI2sInTa { get; set; }
        public AieExtractionMode HdmiExtractToI2sOutPins { get; set; }
    }

    /// <summary>
    /// For implementations of AIE of version 4.1
    /// </summary>
    public class AieConfiguration_V4_1 : AieConfiguration
    {
        public HdmiInOutAIEExtractDuplicateMode HdmiInExtractDublicateTo { get; set; }
        public HdmiInOutAIEExtractDuplicateMode HdmiOutExtractDublicateTo { get; set; }
    }
}
