/*
 * Transmit-side generator view model. The user picks a resolution from a fixed table, and Apply
 * writes the pattern, virtual channel, packet size, line time and frame blanking into the
 * manager's VpgTxConfiguration. RefreshConfig rereads the port settings for lane count and speed,
 * then restores the selections from the generator config, matching the resolution by packet size.
 * Each table key is the width shown first in its label and is written as the packet size.
 */
using System.Collections.Generic;
using System.Linq;
using ValUE.Business;
using Privito.Abstractions;
using ValUE.Business.Csi;

namespace ValUE.ViewModels
{
    public class VpgTxViewModel : VPGViewModel
    {
        private NameValueViewModel<ushort> _resolution;
        private byte? _numberOfLanes;
        private uint? _laneSpeed;

        /// <summary>
        /// Per width the table holds lines, line time, frame blanking and frame rate; 1920 gives
        /// the label 1920x1080@60fps and, on apply, HLineTime 1640 and FrameBlankingPeriod 162.
        /// </summary>
        private Dictionary<ushort, (ushort Lines, ushort HLine, ushort FrameBlanking, ushort Fps)> _mappings = new Dictionary<ushort, (ushort, ushort, ushort, ushort)>
        {
            { 1280, (720,  1231, 108,  60) },
            { 1920, (1080, 1640, 162,  60) },
            { 3840, (2160, 4056, 324,  30) },
            { 4096, (2160, 4056, 324,  30) },
        };

        public VpgTxViewModel(CsiPort port) : base(port)
        {
            // Each option's value is the width key, so a selection maps straight back into the
            // table.
            Resolutions = _mappings.Keys.Select(x =>
                new NameValueViewModel<ushort>(
                    $"{x}x{_mappings[x].Lines}@{_mappings[x].Fps}fps", x)).ToArray();
        }

        public IEnumerable<NameValueViewModel<ushort>> Resolutions { get; }
        public NameValueViewModel<ushort> Resolution
        {
            get => _resolution;
            set
            {
                // Apply's enabled state depends on Resolution through HasErrors, so it is
                // re-raised when Resolution changes.
                if (SetProperty(ref _resolution, value))
                    RaisePropertyChanged(nameof(IsApplyButtonEnabled));
            }
        }

        public byte? NumberOfLanes
        {
            get => _numberOfLanes;
            set
            {
                if (SetProperty(ref _numberOfLanes, value))
                    RaisePropertyChanged(nameof(NumberOfLanesDisplayValue));
            }
        }

        public string NumberOfLanesDisplayValue => NumberOfLanes?.ToString() ?? "N/A";

        public uint? LaneSpeed
        {
            get => _laneSpeed;
            set
            {
                if (SetProperty(ref _laneSpeed, value))
                    RaisePropertyChanged(nameof(LaneSpeedDisplayValue));
            }
        }

        public string LaneSpeedDisplayValue => LaneSpeed.HasValue ? $"{LaneSpeed}M" : "N/A";

        /// <summary>
        /// A resolution must also be chosen before Apply is enabled.
        /// </summary>
        public override bool HasErrors => base.HasErrors || Resolution == null;

        public override void ApplyConfig()
        {
            if (_vpgManager.GetConfig() is VpgTxConfiguration cfg)
            {
                cfg.Pattern = CurrentPattern;
                cfg.VC = (byte?)CurrentVC.Id;

                // Without a resolution, cfg keeps its previous size and timing values.
                if (Resolution != null)
                {
                    cfg.PacketSize = Resolution.Value;
                    cfg.HLineTime = _mappings[Resolution.Value].HLine;
                    cfg.FrameBlankingPeriod = _mappings[Resolution.Value].FrameBlanking;
                }

                _vpgManager.ApplyConfig(cfg);
            }
        }

        public override void RefreshConfig()
        {
            base.RefreshConfig();

            // The port config is reread first so that Settings below reflects it.
            _port.ReadConfig();

            CsiPortSettings csiPortSettings = _port.Settings;
            if (csiPortSettings != null)
            {
                // These two setters run on the calling thread, unlike the UI block below.
                LaneSpeed = (uint)csiPortSettings.LaneSpeed;
                NumberOfLanes = csiPortSettings.NumberOfLanes;
            }

            if (_vpgManager.GetConfig() is VpgTxConfiguration vpgCfg)
            {
                InvokeUI(() =>
                {
                    CurrentPattern = vpgCfg.Pattern;
                    CurrentVC = VirtualChannels.FirstOrDefault(x => x.Id == vpgCfg.VC);
                    // A packet size not in the table leaves Resolution null, which keeps Apply
                    // disabled.
                    Resolution = Resolutions.FirstOrDefault(x => x.Value == vpgCfg.PacketSize);
                });
            }
            else
            {
                // Runs on the calling thread when the config is not a Tx configuration.
                Resolution = null;
            }
        }

        /// <summary>
        /// Parses the line time text and converts it through the manager using lane count and
        /// speed; unparseable text gives null.
        /// </summary>
        private uint? ConvertHlineTimeToMicroSeconds(byte? numberOfLanes, uint? laneSpeed, string hLineTime)
        {
            if (uint.TryParse(hLineTime, out uint result))
            {
                return _vpgManager.LineTimeToMicroSeconds(numberOfLanes, laneSpeed, result);
            }
            return null;
        }

        /// <summary>
        /// Needs both a line time and parseable blanking text, otherwise returns null.
        /// </summary>
        private uint? ConvertFrameBlankingPeriodToMicroseconds(uint? hLineTime, string frameBlankingPeriod)
        {
            if (hLineTime.HasValue && uint.TryParse(frameBlankingPeriod, out uint result))
            {
                return _vpgManager.FrameBlankingPeriodToMicroseconds(hLineTime, result);
            }
            return null;
        }
    }
}
