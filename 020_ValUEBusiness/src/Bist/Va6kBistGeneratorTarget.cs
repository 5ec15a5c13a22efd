/*
 * Va60xx BIST target that maps every config field to its own HIF getter and setter on the chip.
 * Loading and applying catch errors, log them, and report them as Empty or false. Applying writes
 * the settings first and enabling last, then reads enabled back into the config. GetSample has no
 * handler, so its errors reach the caller.
 */
using System;
using Privito.Abstractions;
using ValUE.Business.Hif;
using ValUE.Common.Logging;
using HifApi = Privito.Communication.Hif.HifApi;

namespace ValUE.Business.Bist
{
    public class Va6kBistGeneratorTarget : IBistGeneratorTarget
    {
        Chip _chip;

        public Va6kBistGeneratorTarget(Chip chip) => _chip = chip;
        public HifApi Api => _api ?? (_api = new HifApi(_chip.ActiveTransport));
        HifApi _api;
        public BistGeneratorConfig LoadConfig()
        {
            try
            {
                return new BistGeneratorConfig
                {
                    IsEnabled = Api.GetBistEnabled(_chip),
                    LinkPam = Api.GetPam(_chip),
                    SystemClock = Api.GetClockFrequency(_chip),
                    SymbolRate = Api.GetSymbolRate(_chip),
                    BistPam = Api.GetBistPam(_chip),
                    NumberOfPackets = Api.GetBistNumberOfPackets(_chip),
                    PacketLength = Api.GetBistPacketLength(_chip),
                    PacketDelay = Api.GetBistPacketDelay(_chip),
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
                Api.SetBistPam(_chip, config.BistPam);
                // A null count, length or delay makes .Value throw; the catch below turns that
                // into a false result.
                Api.SetBistNumberOfPackets(_chip, config.NumberOfPackets.Value);
                Api.SetBistPacketLength(_chip, config.PacketLength.Value);
                Api.SetBistPacketDelay(_chip, config.PacketDelay.Value);
                // Enabling comes last so the generator starts only after the packet settings are
                // written.
                ApplyEnabled(config.IsEnabled);

                // The config reports what the hardware shows, not what was asked for.
                config.IsEnabled = Api.GetBistEnabled(_chip);

                return true;
            }
            catch (Exception ex)
            {
                Logs.Get(_chip.PortName).Warn("Failed to apply BIST Generator config.", ex);
                return false;
            }
        }

        public void ApplyEnabled(bool enabled) => Api.SetBistEnabled(_chip, enabled);

        /// <summary>
        /// Reads enabled and sent-packet count as two separate HIF calls.
        /// </summary>
        public BistGeneratorSample GetSample()
        {
            return new BistGeneratorSample
            {
                BistEnabled = Api.GetBistEnabled(_chip),
                NumberOfSentPackets = Api.GetBistNumberOfSentPackets(_chip),
            };
        }
    }
}
