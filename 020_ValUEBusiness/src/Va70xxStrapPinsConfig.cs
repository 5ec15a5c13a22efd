/*
 * Base type for per-chip strap-pin configurations. Create chooses the subclass from the chip's
 * checks, and the register API is built from the chip's port on first access.
 */
using Privito.Common;
using Privito.Abstractions;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.Regs;

namespace ValUE.Business {
    public abstract class Va70xxStrapPinsConfig {
        private RegApi _regApi;


        public APhyCableTypeEnum APhyCableType { get; protected set; }
        public Chip Chip { get; protected set; }
        /// <summary>
        /// Starts as an empty array rather than null, so callers can iterate over it before a
        /// subclass fills it.
        /// </summary>
        public APhyLinkGearModeEnum?[] APhyGears { get; protected set; } = new APhyLinkGearModeEnum?[0];

        public RegApi RegApi {
            get {
                // Built once and reused after that; it relies on Chip, which the constructor sets.
                if(_regApi == null)
                    _regApi = new RegApi(Chip.Port);

                return _regApi;
            }
        }

        protected Va70xxStrapPinsConfig(Chip chip) {
            Chip = chip;
        }

        /// <summary>
        /// Returns null for chips that are not APhy and for APhy chips that match neither check;
        /// the Va7044 check runs first.
        /// </summary>
        public static Va70xxStrapPinsConfig Create(Chip chip) {
            if(chip.IsAPhy) {
                if(chip.IsVa7044())
                    return new Va7044StrapPinsConfig(chip);
                if(chip.IsVa7031())
                    return new Va7031StrapPinsConfig(chip);
            }

            return null;
        }

        public abstract bool Load();
        public abstract bool LoadOverrides();
    }
}
