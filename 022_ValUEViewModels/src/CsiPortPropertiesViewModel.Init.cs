using System.Collections.Generic;
using System.Collections.ObjectModel;
using Privito.Common.PubSubEvents;
using Privito.Communication.APhy;
using ValUE.Business;

namespace ValUE.ViewModels {
    public partial class CsiPortPropertiesViewModel {
        /// <summary>
        /// Fills the dropdown lists with their display texts and follows changes of this port.
        /// </summary>
        private void Init() {
            PhyTypes = new Dictionary<CsiPhyTypeEnum, string> {
                { CsiPhyTypeEnum.CSI_TYPE_DPHY, "D-PHY" },
                { CsiPhyTypeEnum.CSI_TYPE_CPHY, "C-PHY" },
            };
            // CSI_STATE_UNDEFINED is not a real state, so it is not offered.
            CSIStates = new Dictionary<CsiStateEnum, string> {
                { CsiStateEnum.CSI_STATE_RESET, "Reset" },
                { CsiStateEnum.CSI_STATE_ENABLE, "Enable" },
                { CsiStateEnum.CSI_STATE_DISABLE, "Disable" },
                { CsiStateEnum.CSI_STATE_OUT_OF_RESET, "Out of Reset" },
            };
            NumberOfLanes = new ObservableCollection<byte?> { 1, 2, 3, 4 };
            CsiIfWidths = new Dictionary<CsiIfWidthEnum, string> {
                { CsiIfWidthEnum.CSI_IF_WIDTH_8BITS, "8 bits" },
                { CsiIfWidthEnum.CSI_IF_WIDTH_16BITS, "16 bits" },
            };
            EventAggregator.Subscribe<ChipPortChangedEvent>(x => x.Port == _csiPort, OnChipPortChanged);
        }
    }
}
