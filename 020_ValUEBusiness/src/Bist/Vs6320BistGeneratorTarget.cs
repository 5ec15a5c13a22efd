/*
 * Drives one BIST generator instance on a chip through HifApi calls, each addressed with the chip
 * and the instance id given at construction. LoadConfig reads the enable state, PAM, packet length
 * and packet delay from the device, and takes link PAM, system clock and symbol rate from the chip
 * family's defaults. ApplyConfig writes the settings, then the enable state, then reads the enable
 * state back into the config. A failure in either method is logged as a warning for the chip's
 * port and reported as an empty config or false instead of an exception.
 */
using System;
using Privito.Communication.Hif;
using Privito.Helpers;
using ValUE.Business.Hif;
using ValUE.Common.Logging;

namespace ValUE.Business.Bist
{
    public class Vs6320BistGeneratorTarget : IBistGeneratorTarget
    {
        Chip _chip;
        byte _instanceId;

        private HifApi _api;

        public Vs6320BistGeneratorTarget(Chip chip, byte instanceId)
        {
            _chip = chip;
            _instanceId = instanceId;
        }

        /// <summary>
        /// Created on first use from the chip's active transport at that moment, then reused for
        /// every later call.
        /// </summary>
        public HifApi Api => _api ?? (_api = new HifApi(_chip.ActiveTransport));

        public BistGeneratorConfig LoadConfig()
        {
            try
            {
                return new BistGeneratorConfig
                {
                    IsEnabled = Api.GetBistEnabled(_chip, _instanceId),
                    LinkPam = BistCalculator.GetDefaultLinkPamMode(_chip.Family),
                    SystemClock = BistCalculator.GetDefaultClockFrequency(_chip.Family),
                    SymbolRate = BistCalculator.GetDefaultSymbolRate(_chip.Family),
                    BistPam = Api.GetBistPam(_chip, _instanceId),
                    PacketLength = Api.GetBistPacketLength(_chip, _instanceId),
                    PacketDelay = Api.GetBistPacketDelay(_chip, _instanceId)
                };
            } catch (Exception e)
            {
                Logs.Get(_chip.PortName).Warn("Failed to load BIST Generator config.", e);
                return BistGeneratorConfig.Empty;
            }
            
        }

        public bool ApplyConfig(BistGeneratorConfig config)
        {            
            try
            {
                Api.SetBistPam(_chip, config.BistPam, _instanceId);
                // The number of packets is always written as 0, whatever the config holds.
                Api.SetBistNumberOfPackets(_chip, 0, _instanceId);
                Api.SetBistPacketLength(_chip, config.PacketLength.Value, _instanceId);
                Api.SetBistPacketDelay(_chip, config.PacketDelay.Value, _instanceId);
                // Enabling comes after the PAM, packet count, length and delay are written.
                ApplyEnabled(config.IsEnabled);
                // Reading the state back makes the caller's config show what the device reports
                // rather than what was requested.
                config.IsEnabled = Api.GetBistEnabled(_chip, _instanceId);
                return true;
            } catch (Exception e)
            {
                Logs.Get(_chip.PortName).Warn("Failed to apply BIST Generator config.", e);
                return false;
            }            
        }

        public void ApplyEnabled(bool enabled)
        {
            Api.SetBistEnabled(_chip, enabled, _instanceId);
        }

        /// <summary>
        /// Unlike LoadConfig and ApplyConfig, this has no catch, so a communication failure reaches
        /// the caller.
        /// </summary>
        public BistGeneratorSample GetSample()
        {
            return new BistGeneratorSample
            {
                BistEnabled = Api.GetBistEnabled(_chip, _instanceId)
            };
        }        
    }
}
