/*
 * Wraps one BIST run on a chip port. Subclasses supply the type, the counters and the raw device
 * reads and writes. This class adds a fallback configuration, warning logs and API objects built
 * on first use. LoadOrDefaultConfig reads a configuration, and ApplyConfig turns one into device
 * parameters before it is written.
 */
using System.Collections.Generic;
using Privito.Communication.APhyApp;
using Privito.Discovering;
using ValUE.Common.Logging;

namespace ValUE.Business
{
    public abstract class APhyBist
    {
        public abstract BistType Type { get; }

        private APhyAppApi _aphyApi;
        private BistApi _bistApi;
        
        public ChipPort Port { get; }
        /// <summary>
        /// Both APIs are created on first access and the same instance is returned on every later
        /// read.
        /// </summary>
        public APhyAppApi APhyApi => _aphyApi ?? (_aphyApi = Port.Chip.Port.CreateAPhyApi());
        public BistApi BistApi => _bistApi ?? (_bistApi = BistApi.Create(Port));
        public IEnumerable<APhyBistCounter> Counters { get; }

        public APhyBist(ChipPort port)
        {
            Port = port;
            // InitCounters is virtual and runs from this base constructor, before any subclass
            // constructor body, so overrides must not depend on fields set in that body.
            Counters = InitCounters();
        }

        protected abstract IEnumerable<APhyBistCounter> InitCounters();

        public APhyBistConfiguration LoadOrDefaultConfig()
        {
            // The default is built outside the try, so a Type other than TX or RX throws here
            // instead of being logged.
            var config = APhyBistConfiguration.Create(Type);
            try
            {
                // A failure either reading or converting the device configuration is logged, and
                // the default from above is returned.
                config = GetConfig(ReadDeviceConfig());
            }
            catch (System.Exception e)
            {
                Logs.Get(Port.Chip.PortName).Warn($"Failed to Load BIST {Type} Configuration.", e);
            }
            return config;
        }

        public void ApplyConfig(APhyBistConfiguration config)
        {
            ApplyConfig(config.ToDeviceConfig());
        }

        protected abstract void ApplyConfig(APhyBistDeviceConfiguration config);

        public abstract void Enable();

        public abstract void Stop();

        public abstract void ReadCounters();

        public void ResetCounters()
        {
            try
            {
                // The device is cleared first. If that throws, no local counter is reset and the
                // exception is only logged.
                ClearCounters();
                foreach (var counter in Counters)
                {
                    counter.Reset();
                }
            }
            catch (System.Exception e)
            {
                Logs.Get(Port.Chip.PortName).Warn($"Failed to reset BIST {Type} counters.", e);
            }
        }

        protected abstract void ClearCounters();

        public void ClearValues()
        {
            // Only cached values are dropped; nothing is sent to the device.
            foreach (var counter in Counters)
                counter.Value = null;
        }

        protected abstract APhyBistDeviceConfiguration ReadDeviceConfig();

        protected abstract APhyBistConfiguration GetConfig(APhyBistDeviceConfiguration devideConfig);
    }
}
