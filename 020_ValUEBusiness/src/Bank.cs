using Privito.Abstractions;

namespace ValUE.Business
{
    /// <summary>
    /// A flash bank of a chip as its flash info reports it.
    /// </summary>
    public class Bank
    {
        public Bank(Chip chip, IBank info)
        {
            Chip = chip;
            Info = info;
        }

        public Chip Chip { get; }

        public IBank Info { get; }

        public uint Number => Info.Number;

        public BankType Type => Info.Type;

        public IFirmware Firmware => Info.Firmware;

        /// <summary>
        /// No firmware is stored in the bank.
        /// </summary>
        public bool IsEmpty => Info.Firmware == null || Info.Firmware.Version == FirmwareVersion.Empty;

        /// <summary>
        /// The chip runs from this bank.
        /// </summary>
        public bool IsCurrent => Chip.Flash?.CurrentBank == Number;

        public override string ToString() => $"Bank {Number} ({Type})";
    }
}
