/*
 * Turns a chip node's AIE configuration into AieLink records between its pin and T-adaptor
 * connectors. Resolve first checks that a configuration exists, then Init picks the relevant
 * connectors from the chip into fields. It then passes the configuration to the overload for its
 * version, V4_0 or V4_1. Each overload adds insertion links into the HDMI adaptors and extraction
 * or duplication links out of them. AddIf keeps any link with a missing endpoint out of the shared
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Discovering;

namespace ValUE.Business.Topology
{
    public class AieLinksResolver
    {
        /// <summary>
        /// Source of both Connectors and Chip.AieConfiguration, and stamped onto every link as its
        /// Chip.
        /// </summary>
        private TopologyChipNode _chip;
        /// <summary>
        /// Set in Init from the first and last HDMI T-adaptor, so with a single HDMI adaptor
        /// hdmiInTA and hdmiOutTA are the same connector.
        /// </summary>
        private TAdaptorConnector hdmiInTA;
        private TAdaptorConnector hdmiOutTA;
        private TAdaptorConnector i2SOutTA;
        private TAdaptorConnector i2SInTA;
        private PinConnector i2SInPin;
        private PinConnector i2SOutPin;

        /// <summary>
        /// Filled by the overloads and returned by Resolve, empty when nothing could be resolved.
        /// </summary>
        private List<AieLink> links = new List<AieLink>();

        /// <summary>
        /// These three are deferred LINQ queries over _chip.Connectors, assigned in Init and re-run
        /// on each enumeration.
        /// </summary>
        private IEnumerable<PinConnector> pins = Enumerable.Empty<PinConnector>();

        private IEnumerable<TAdaptorConnector> tadaptors = Enumerable.Empty<TAdaptorConnector>();

        private IEnumerable<TAdaptorConnector> hdmiTAdaptors = Enumerable.Empty<TAdaptorConnector>();

        public AieLinksResolver(TopologyChipNode chip)
        {
            _chip = chip;
        }

        /// <summary>
        /// Yields no links when there is no configuration, when the chip lacks pins or T-adaptors,
        /// or when the configuration is neither V4_0 nor V4_1.
        /// </summary>
        public IEnumerable<AieLink> Resolve()
        {
            if (_chip.Chip.AieConfiguration == null)
                return links;

            // Init must run before either overload, because they read the connector fields it
            // assigns.
            if (!Init())
                return links;

            var aieCfg = _chip.Chip.AieConfiguration as AIEConfiguration_V4_0;
            if (aieCfg != null)
            {
                Resolve(aieCfg);
                return links;
            }

            var aie41Cfg = _chip.Chip.AieConfiguration as AIEConfiguration_V4_1;
            if (aie41Cfg != null)
            {
               Resolve(aie41Cfg);
               return links;
            }

            return links;
        }

        /// <summary>
        /// In V4_0 each extraction target takes its source from a single enum, so at most one HDMI
        /// side feeds each target.
        /// </summary>
        private void Resolve(AIEConfiguration_V4_0 cfg)
        {
            // Insertion from any source other than I2SIn is taken from the I2S out T-adaptor.
            if (cfg.HdmiInMode.HasInsertionFlag())
            {
                if (cfg.HdmiInInsertionSource == AieInsertionSource.I2SIn)
                    AddIf(() => hdmiInTA != null && i2SInPin != null, links, new AieLink { From = i2SInPin, To = hdmiInTA, Mode = AieMode.Inserting, Chip = _chip});
                else
                    AddIf(() => hdmiInTA != null && i2SOutTA != null, links, new AieLink { From = i2SOutTA, To = hdmiInTA, Mode = AieMode.Inserting, Chip = _chip });
            }

            if (cfg.HdmiOutMode.HasInsertionFlag())
            {
                if (cfg.HdmiOutInsertion == AieInsertionSource.I2SIn)
                    AddIf(() => i2SInPin != null && hdmiOutTA != null ,links, new AieLink { From = i2SInPin, To = hdmiOutTA, Mode = AieMode.Inserting, Chip = _chip });
                else
                    AddIf(() => i2SOutTA != null && hdmiOutTA != null, links, new AieLink { From = i2SOutTA, To = hdmiOutTA, Mode = AieMode.Inserting, Chip = _chip });
            }

            // The link mode comes from the chosen HDMI side's own mode, reduced by GetAieLinkMode;
            // values not listed add no link.
            switch (cfg.HdmiExtractToI2sOutPins)
            {
                case AieExtractionMode.HdmiIn:
                {
                    AieMode mode = GetAieLinkMode(cfg.HdmiInMode);                    
                    AddIf(() => hdmiInTA != null && i2SOutPin != null, links, new AieLink { From = hdmiInTA, To = i2SOutPin, Mode = mode, Chip = _chip });
                    break;
                }
                case AieExtractionMode.HdmiOut:
                {
                    AieMode mode = GetAieLinkMode(cfg.HdmiOutMode);
                    AddIf(() => hdmiOutTA != null && i2SOutPin != null, links, new AieLink { From = hdmiOutTA, To = i2SOutPin, Mode = mode, Chip = _chip });
                    break;
                }
                case AieExtractionMode.None:
                    break;
            }

            switch (cfg.HdmiExtractToI2sInTa)
            {
                case AieExtractionMode.HdmiIn:
                {
                    AieMode mode = GetAieLinkMode(cfg.HdmiInMode);
                    AddIf(() => hdmiInTA != null && i2SInTA != null, links, new AieLink { From = hdmiInTA, To = i2SInTA, Mode = mode, Chip = _chip });
                    break;
                }
                case AieExtractionMode.HdmiOut:
                {
                    AieMode mode = GetAieLinkMode(cfg.HdmiOutMode);
                    AddIf(() => hdmiOutTA != null && i2SInTA != null, links, new AieLink { From = hdmiOutTA, To = i2SInTA, Mode = mode, Chip = _chip });
                    break;
                }
                case AieExtractionMode.None:
                    break;
            }
        }

        /// <summary>
        /// Insertion matches V4_0, but here each HDMI side can feed both targets at once through
        /// destination flags.
        /// </summary>
        private void Resolve(AIEConfiguration_V4_1 cfg)
        {
            if (cfg.HdmiInMode.HasInsertionFlag())
            {
                if (cfg.HdmiInInsertionSource == AieInsertionSource.I2SIn)
                    AddIf(() => hdmiInTA != null && i2SInPin != null, links, new AieLink { From = i2SInPin, To = hdmiInTA, Mode = AieMode.Inserting, Chip = _chip });
                else
                    AddIf(() => hdmiInTA != null && i2SOutTA != null, links, new AieLink { From = i2SOutTA, To = hdmiInTA, Mode = AieMode.Inserting, Chip = _chip });
            }

            if (cfg.HdmiOutMode.HasInsertionFlag())
            {
                if (cfg.HdmiOutInsertion == AieInsertionSource.I2SIn)
                    AddIf(() => i2SInPin != null && hdmiOutTA != null, links, new AieLink { From = i2SInPin, To = hdmiOutTA, Mode = AieMode.Inserting, Chip = _chip });
                else
                    AddIf(() => i2SOutTA != null && hdmiOutTA != null, links, new AieLink { From = i2SOutTA, To = hdmiOutTA, Mode = AieMode.Inserting, Chip = _chip });
            }

            // Extraction or duplication links are only added when the reduced mode carries one of
            // those flags, so an insert-only side adds none.
            AieMode modeHdmiIn = GetAieLinkMode(cfg.HdmiInMode);
            if (modeHdmiIn.HasExtractionFlag() || modeHdmiIn.HasDuplicationFlag())
            {
                if (cfg.HdmiInExtractDublicateTo.HasToI2SInTaFlag())
                    AddIf(() => hdmiInTA != null && i2SInTA != null, links, new AieLink { From = hdmiInTA, To = i2SInTA, Mode = modeHdmiIn, Chip = _chip });

                if (cfg.HdmiInExtractDublicateTo.HasToI2SPinFlag())
                    AddIf(() => hdmiInTA != null && i2SOutPin != null, links, new AieLink { From = hdmiInTA, To = i2SOutPin, Mode = modeHdmiIn, Chip = _chip });
            }

            AieMode modeHdmiOut = GetAieLinkMode(cfg.HdmiOutMode);
            if (modeHdmiOut.HasExtractionFlag() || modeHdmiOut.HasDuplicationFlag())
            {
                if (cfg.HdmiOutExtractDublicateTo.HasToI2SInTaFlag())
                    AddIf(() => hdmiOutTA != null && i2SInTA != null, links, new AieLink { From = hdmiOutTA, To = i2SInTA, Mode = modeHdmiOut, Chip = _chip });

                if (cfg.HdmiOutExtractDublicateTo.HasToI2SPinFlag())
                    AddIf(() => hdmiOutTA != null && i2SOutPin != null, links, new AieLink { From = hdmiOutTA, To = i2SOutPin, Mode = modeHdmiOut, Chip = _chip });
            }
        }
        

        /// <summary>
        /// Reduces a flag combination to a single mode with priority Extracting, then Duplicating,
        /// then Inserting. For example, Inserting combined with Duplicating returns Duplicating.
        /// </summary>
        private AieMode GetAieLinkMode(AieMode mode)
        {
            if (mode.HasExtractionFlag())
                return AieMode.Extracting;

            if (mode.HasDuplicationFlag())
                return AieMode.Duplicating;

            if (mode.HasInsertionFlag())
                return AieMode.Inserting;
            return AieMode.None;
        }

        /// <summary>
        /// The link object is always built by the caller, but it is only added when the condition
        /// holds, so no link with a null endpoint is stored.
        /// </summary>
        private void AddIf (Func<bool> condition, List<AieLink> links, AieLink link)
        {
            if (condition.Invoke())
                links.Add(link);
        }

        /// <summary>
        /// Returns false only when the chip has no pin or no T-adaptor connectors. Otherwise it
        /// returns true even if some connectors are absent, leaving those fields null for AddIf to
        /// reject.
        /// </summary>
        private bool Init()
        {
            bool result = false;

            pins = _chip.Connectors.OfType<PinConnector>();

            if (!pins.Any())
                return result;

            tadaptors = _chip.Connectors.OfType<TAdaptorConnector>();

            if (!tadaptors.Any())
                return result;

            i2SInPin = pins.FirstOrDefault(x => x.Type == PinType.I2sIn);
            i2SOutPin = pins.FirstOrDefault(x => x.Type == PinType.I2sOut);
            hdmiTAdaptors = tadaptors.Where(x => x.Entity.Type == TAdaptorType.Hdmi);
            hdmiInTA = hdmiTAdaptors.FirstOrDefault();
            hdmiOutTA = hdmiTAdaptors.LastOrDefault();
            i2SInTA = tadaptors.FirstOrDefault(x => x.Entity.Type == TAdaptorType.I2SIn);
            i2SOutTA = tadaptors.FirstOrDefault(x => x.Entity.Type == TAdaptorType.I2SOut);
            return true;
        }

    }
}
