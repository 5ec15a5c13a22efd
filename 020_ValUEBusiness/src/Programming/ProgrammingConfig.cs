/*
 * Holds the settings for a programming operation: smart erase and smart burn flags, an optional
 * block size, and the SPI bus, slave and rate used when an APhy is programmed over SPI.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Helpers;
using Privito.Images;
using ValUE.Common.Utilities;

namespace ValUE.Business.Programming {
    public class ProgrammingConfig {

        /// <summary>
        /// Returns a new instance on each access, so changing one never affects other callers.
        /// </summary>
        public static ProgrammingConfig Default => new ProgrammingConfig();

        public bool UseSmartErase { get; set; }
        public bool UseSmartBurn { get; set; }
        public int? BlockSize { get; set; }

        //APhy SPI
        public bool APhyUseSpi { get; set; }
        public byte APhySpiBus { get; set; }
        public byte APhySpiSlave { get; set; }
        public uint APhySpiRate { get; set; }
    }
}
