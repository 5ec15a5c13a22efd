/*
 * Reads a chip's audio insertion and extraction settings over HIF and stores them on the chip,
 * shaping the result by firmware version. Discover builds a HifApi on the chip's active transport
 * and reads the two extract-duplicate leaves first, because the firmware check picks which of
 * their fields to use. It then fills the insertion mode, source, speaker mapping and stream
 * parameters for both the HDMI in and out sides. Any exception from a read clears
 * Chip.AieConfiguration and logs a warning to the chip's port log.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    /// <summary>
    /// Reads a chip's audio insertion/extraction (AIE) leaves into Chip.AieConfiguration. From
    /// firmware 4.1 the extract-duplicate leaves carry per-HDMI-side target flags (V4_1); before,
    /// they choose the HDMI side feeding each I2S target (V4_0).
    /// </summary>
    public class AieConfigDiscoverer
    {
        private static readonly FirmwareVersion Aie41 = new FirmwareVersion(4, 1, 0);

        private readonly Chip _chip;

        public AieConfigDiscoverer(Chip chip)
        {
            _chip = chip;
        }

        /// <summary>
        /// A failed read is logged and leaves the chip without a configuration.
        /// </summary>
        public void Discover()
        {
            try
            {
                var api = new HifApi(_chip.ActiveTransport);
                var extractIn = api.Get<AieInExtractDuplicateToLeaf>(_chip);
                var extractOut = api.Get<AieOutExtractDuplicateToLeaf>(_chip);

                // The version check picks the shape: firmware 4.0.x is below 4.1.0 and gets V4_0
                // with the Mode_V40 fields, while 4.1.0 or later gets V4_1 with the Mode_V41
                // fields.
                AieConfiguration config = _chip.FirmwareVersion >= Aie41
                    ? new AIEConfiguration_V4_1 { HdmiInExtractDublicateTo = extractIn.Mode_V41, HdmiOutExtractDublicateTo = extractOut.Mode_V41 }
                    : new AIEConfiguration_V4_0 { HdmiExtractToI2sInTa = extractIn.Mode_V40, HdmiExtractToI2sOutPins = extractOut.Mode_V40 };

                config.HdmiInMode = api.Get<AieInEnableLeaf>(_chip).Mode;
                config.HdmiInInsertionSource = api.Get<AieInInsertionFromLeaf>(_chip).Mode;
                config.AieInSpeakersMapping = api.Get<AieInSpeakersMappingLeaf>(_chip).Mapping;
                var inParams = api.Get<AieInInsertParamsLeaf>(_chip);
                config.AieInInsertParams = new AieInsertParams { AudioStreamSampleFreq = inParams.AudioStreamSampleFreq, AudioStreamWordLength = inParams.AudioStreamWordLength };

                config.HdmiOutMode = api.Get<AieOutEnableLeaf>(_chip).Mode;
                config.HdmiOutInsertion = api.Get<AieOutInsertionFromLeaf>(_chip).Mode;
                config.AieOutSpeakersMapping = api.Get<AieOutSpeakersMappingLeaf>(_chip).Mapping;
                var outParams = api.Get<AieOutInsertParamsLeaf>(_chip);
                config.AieOutInsertParams = new AieInsertParams { AudioStreamSampleFreq = outParams.AudioStreamSampleFreq, AudioStreamWordLength = outParams.AudioStreamWordLength };

                // The chip receives the configuration only after every leaf was read, so a read
                // that fails partway never leaves a half-filled configuration on it.
                _chip.AieConfiguration = config;
            }
            catch (Exception ex)
            {
                // Clearing also drops a configuration stored by an earlier successful read, so a
                // stale one does not stay after a failed read.
                _chip.AieConfiguration = null;
                Logs.Get(_chip.PortName).Warn($"Failed to read the AIE configuration of {_chip.FullName}.", ex);
            }
        }
    }
}
