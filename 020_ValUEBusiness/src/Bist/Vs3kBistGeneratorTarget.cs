/*
 * Vs3500 BIST target with a smaller register set: only enabled and the BIST PAM mode are read.
 * Loading and applying catch errors, log them, and report them as Empty or false. Applying writes
 * the mode only on hybrid chips, always writes a zero packet count, and then enables.
 */
using System;
using Privito.Abstractions;
using ValUE.Business.Hif;
using ValUE.Common.Logging;
using HifApi = Privito.Communication.Hif.HifApi;

namespace ValUE.Business.Bist
{
    public class Vs3kBistGeneratorTarget : IBistGeneratorTarget
    {
        Chip _chip;

        public Vs3kBistGeneratorTarget(Chip chip) => _chip = chip;
        public HifApi Api => _api ?? (_api = new HifApi(_chip.ActiveTransport));
        private HifApi _api;
        public BistGeneratorConfig LoadConfig()
        {
            try
            {
                // Fields not read here keep the class defaults: 0 packets (continuous), length 1
                // and delay 1.
                return new BistGeneratorConfig
                {
                    IsEnabled = Api.GetBistEnabled(_chip),
                    BistPam = Api.GetBistPam(_chip),
                };
            }
            catch (Exception ex)
            {
                Logs.Get(_chip.PortName).Warn("Failed to load BIST Generator config.", ex);
                return BistGeneratorConfig.Empty;
            }
        }
        public bool ApplyConfig(BistGeneratorConfig config)
        {
            try
            {
                if (_chip.Gender == ChipGender.Hybrid)
                {
                    Api.SetBistPam(_chip, config.BistPam);
                }

                // Both zeros are fixed, so the config's packet count is ignored.
                Api.SetBistNumberOfPackets(_chip, 0, 0);
                ApplyEnabled(config.IsEnabled);

                config.IsEnabled = Api.GetBistEnabled(_chip);

                return true;
            }
            catch (Exception ex)
            {
                Logs.Get(_chip.PortName).Warn("Failed to apply BIST Generator config.", ex);
                return false;
            }
        }

        public void ApplyEnabled(bool enabled) => Api.SetBistEnabled(_chip, enabled, 0);

        /// <summary>
        /// NumberOfSentPackets stays null; only the enabled state is read.
        /// </summary>
        public BistGeneratorSample GetSample() => new BistGeneratorSample { BistEnabled = Api.GetBistEnabled(_chip) };
    }
}
