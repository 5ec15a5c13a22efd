/*
 * Holds one chip's strap-pin settings; each property stays null until a value is assigned.
 */
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.Regs;

namespace ValUE.Business {
    public class Va7031StrapPinsConfigData {
        public APhyLinkGearModeEnum? Gear { get; set; } = null;
        public bool? BootFromEprom { get; set; } = null;
    }
}
