/*
 * Drives the pattern generator of one CSI port through a lazily created CsiApi, catching and
 * logging hardware failures so callers get no exception; queries return null instead. It also
 * converts line time and frame blanking values to microseconds and logs an info line after each
 * successful start or stop.
 */
using System;
using ValUE.Common.Logging;

namespace ValUE.Business.Csi
{
    public class VpgManager
    {
        const uint BITS_PER_PIXEL = 24;

        private CsiPort _port;
        private CsiApi _api;

        public VpgManager(CsiPort port)
        {
            _port = port;
        }

        public CsiApi Api
        {
            get
            {
                if (_api == null) _api = new CsiApi(_port);
                return _api;
            }
        }

        public void ApplyConfig(VpgConfigurationBase config)
        {
            try
            {
                Api.CsiConfigVpg(config);
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed To Apply Pattern Generator Config", ex);
            }
        }

        /// <summary>
        /// Rx side ports name the PPI generator and Tx side ports a numbered video generator, such
        /// as "Video Pattern Generator 1" for Id 1; any other side yields an empty string. The name
        /// also appears in the start and stop log lines.
        /// </summary>
        public string GeneratorName
        {
            get
            {
                string name = string.Empty;
                if (_port.Side == Privito.Abstractions.PortSide.RxSide)
                {
                    name = "PPI Pattern Generator";
                }
                else if (_port.Side == Privito.Abstractions.PortSide.TxSide)
                {
                    name = string.Format("Video Pattern Generator {0}", _port.Id);
                }

                return name;
            }
        }

        /// <summary>
        /// Null means the state could not be read, including for a port side CsiApi rejects with an
        /// exception; otherwise the generator's own running flag is returned.
        /// </summary>
        public bool? IsRunning()
        {
            try
            {
                return Api.CsiGetVpgIsRunning();
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed to get Pattern Generator IsRunning Status", ex);
                return null;
            }
        }

        public VpgConfigurationBase GetConfig()
        {
            try
            {
                return Api.CsiGetConfigVpg();
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed to get Pattern Generator Configuration", ex);
                return null;

            }
        }

        public void StartGenerator()
        {
            try
            {
                Api.CsiStartVpg();
                // Reached only when CsiStartVpg returns without throwing, so a failed start logs a
                // warning and no started line.
                LogStarted();
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed To Start Pattern Generator", ex);
            }
        }

        public void StopGenerator()
        {
            try
            {
                Api.CsiStopVpg();
                LogStoped();
            }
            catch (Exception ex)
            {
                Logs.Get(_port.ChipPortName).Warn("Failed To Stop Pattern Generator", ex);
            }
        }

        /// <summary>
        /// Returns null when any input is null or zero. Decimal arithmetic keeps the fractions that
        /// integer division would drop: 4 lanes, lane speed 1500 and line time 5000 give 24 / 4 =
        /// 6, 6 / 1500 = 0.004, 0.004 * 5000 = 20. Math.Round on a decimal rounds midpoints to
        /// even.
        /// </summary>
        public uint? LineTimeToMicroSeconds(uint? numberOfLanes, uint? laneSpeed, uint? lineTime)
        {
            uint? microSeconds = null;

            if (numberOfLanes != null && laneSpeed != null && lineTime != null && lineTime != 0 && numberOfLanes.Value != 0 && laneSpeed.Value != 0)
            {
                //uSec = 24 / #Lanes / Lane_Speed * LineTime
                //However for the purpose of minimal precision loss we need to represent these as decimals
                microSeconds = (uint)Math.Round(((decimal)BITS_PER_PIXEL) / numberOfLanes.Value / laneSpeed.Value * lineTime.Value);
            }

            return microSeconds;
        }

        public uint? FrameBlankingPeriodToMicroseconds(uint? hLineTimeValue, uint? frameBlankingPeriodValue)
        {
            uint? microSeconds = null;

            if (hLineTimeValue != null && frameBlankingPeriodValue != null)
            {
                // Lifted uint multiplication, so zero inputs give 0 rather than null, and a
                // product beyond the uint range wraps in an unchecked context. Example: 20 * 45 =
                // 900.
                microSeconds = hLineTimeValue * frameBlankingPeriodValue;
            }

            return microSeconds;
        }

        private void LogStarted()
        {
            Logs.Get(_port.ChipPortName).Info(FormatMessage("started"));
        }

        private void LogStoped()
        {
            Logs.Get(_port.ChipPortName).Info(FormatMessage("stopped"));
        }

        /// <summary>
        /// TaskFormatter builds the log text from the chip, the generator name and the action word.
        /// </summary>
        private string FormatMessage(string action)
        {
            return TaskFormatter.FormatMessage(_port.Chip, GeneratorName, action);
        }
    }
}
