using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using ValUE.Business.Indications.Indicators;
using System;

namespace ValUE.Business.Indications
{
    public sealed class IndicatorsContext
    {
        public Chip Chip { get; }
        /// <summary>
        /// Null when the chip has no network or no local chip is found.
        /// </summary>
        public IFirmware LocalFirmware => Chip.Unit.Network?.GetLocalChip()?.Firmware;
        public Dictionary<Type, object> Cache { get; } = new Dictionary<Type, object>();

        public IndicatorsContext(Chip chip)
        {
            Chip = chip;
        }

        /// <summary>
        /// Indicates whether the chip is connected through a protocol which supports direct access (i.e. - HIF),
        /// And the connected chip are local
        /// </summary>
        public bool DirectAccessRegAyalonSupported
        {
            get
            {
                var protocol = Chip.ActiveTransport.Protocol;
                // Both HIF and NextGen count as direct access, but only for the local chip.
                return (protocol == ProtocolType.HIF || protocol == ProtocolType.NextGen) && Chip.IsLocal;
            }
        }

        public bool AyalonVcpOverNextGenSupported
        {
            get
            {
                // A local chip always gives false; the check applies only to remote chips reached
                // through the local one.
                if (!Chip.IsLocal)
                {
                    var c = Chip.Unit.Network?.GetLocalChip();
                    // GetLocalChip can return null here; there is then no local firmware to
                    // check.
                    if (c == null)
                    {
                        return false;
                    }
                    var family = c.Firmware.Family;
                    var version = c.Firmware.Version;

                    // The minimum firmware differs per family: 7.0.3 for Ayalon, 3.3.5 for
                    // Pelican; any other family gives false.
                    return (family == ChipFamily.Ayalon && version >= FirmwareVersion.FW_7_0_3) ||
                           (family == ChipFamily.Pelican && version >= FirmwareVersion.FW_3_3_5);
                }

                return false;
            }
        }

        /// <summary>
        /// Indicates whether connected chip supports VCP service
        /// </summary>
        public bool VcpSupported => Chip.ActiveTransport.Protocol.SupportsVcp() || Chip.IsMixedHif1WithVcp();
    }
}
