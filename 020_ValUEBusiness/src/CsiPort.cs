using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.APhy;
using ValUE.Business.Csi;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// A CSI port of an A-PHY chip: its state and PHY settings as last read or applied, its
    /// virtual channel routes and its video pattern generator.
    /// </summary>
    public class CsiPort : ChipPort
    {
        private CsiStateEnum? _state;
        private CsiPortSettings _settings;

        public CsiPort(Chip chip, ushort id, PortSide side, bool enabled)
            : base(chip, id, LinkType.Csi, side, enabled)
        {
            VCRoutesManager = new VCRoutesManager(this);
            VpgManager = new VpgManager(this);
        }

        public CsiApi Api => new CsiApi(this);

        public VCRoutesManager VCRoutesManager { get; }

        public VpgManager VpgManager { get; }

        public string ChipPortName => Chip?.PortName;

        /// <summary>
        /// Null until ReadState or ApplyState.
        /// </summary>
        public CsiStateEnum? State
        {
            get => _state;
            private set => Set(ref _state, value);
        }

        public bool IsActive => State == CsiStateEnum.CSI_STATE_ENABLE;

        /// <summary>
        /// Null until ReadConfig or ApplyConfig.
        /// </summary>
        public CsiPortSettings Settings => _settings;

        /// <summary>
        /// Reads the state: the source block has one state, a sink port takes the state whose
        /// block mask holds this port's bit.
        /// </summary>
        public void ReadState()
        {
            var api = Api;
            if (Side == PortSide.RxSide)
            {
                State = api.GetCsiSrcState();
            }
            else
            {
                var bit = (CsiSnkBlockBitmaskEnum)(byte)(1 << Id);
                State = api.GetCsiSnkState().Where(x => x.Value.HasFlag(bit)).Select(x => (CsiStateEnum?)x.Key).FirstOrDefault();
            }
        }

        public void ApplyState(CsiStateEnum state)
        {
            if (Side == PortSide.RxSide)
                Api.SetCsiSrcState(state);
            else
                Api.SetCsiSnkState((CsiSnkBlockBitmaskEnum)(byte)(1 << Id), state);

            State = state;
        }

        public void ReadConfig()
        {
            _settings = Api.GetCsiPortSettings();
            PubSubEvents.EventAggregator.Publish(new ChipPortConfigurationLoadedEvent(this));
        }

        public void ApplyConfig(CsiPortSettings settings)
        {
            Api.SetCsiPortSettings(settings ?? throw new ArgumentNullException(nameof(settings)));
            _settings = settings;
            PubSubEvents.EventAggregator.Publish(new ChipPortConfigurationLoadedEvent(this));
        }
    }
}
