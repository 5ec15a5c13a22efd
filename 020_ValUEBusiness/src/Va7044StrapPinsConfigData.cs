/*
 * Holds a boot mode and gear values for one chip; each value stays null until assigned.
 */
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.Regs;
using Privito.Helpers;

namespace ValUE.Business {
    public class Va7044StrapPinsConfigData {
        public byte? BootMode { get; set; } = null;
        /// <summary>
        /// Has four slots by default, all starting null.
        /// </summary>
        public APhyLinkGearModeEnum?[] Gears { get; set; } = new APhyLinkGearModeEnum?[4];
    }
}
