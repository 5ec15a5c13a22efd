/*
 * Models one addressed value: its address, expected size, parameter and data bytes, and an
 * optional firmware or chip context. Subclasses override the virtual flags and DefaultSize, and
 * ValidationError checks Data and the context against those flags. CheckIsValid turns a validation
 * failure into an InvalidLeafException. The Chip and Firmware setters keep the two context
 * properties consistent with each other.
 */
using Privito.Abstractions;
using Privito.Common;
using Privito.Leaves;
using System;
using System.Linq;
using System.Text;

namespace Privito.Discovering.Hif
{
    public class Leaf
    {
        /// <summary>
        /// Stays null until Size is assigned, so until then Size reports DefaultSize.
        /// </summary>
        private ushort? _size;

        private IFirmware _firmware;
        private IChip _chip;

        /// <summary>
        /// Both start as empty arrays, so a new fixed-size leaf fails validation with "Data is
        /// empty".
        /// </summary>
        public byte[] Parameter { get; set; } = new byte[] { };
        public byte[] Data { get; set; } = new byte[] { };

        public Leaf(LeafAddress address)
        {
            Address = address;
        }

        public Leaf(LeafAddress address, ushort size)
        {
            Address = address;
            Size = size;
        }

        public LeafAddress Address { get; protected set; }

        public ushort Size
        {
            // For example, a base Leaf built without a size reports 4, and after Size = 2 it
            // reports 2.
            get => _size ?? DefaultSize;
            set => _size = value;
        }

        protected virtual ushort DefaultSize
        {
            get { return 4; }
        }

        protected virtual bool IsDynamicSize
        {
            get { return false; }
        }

        /// <summary>
        /// Exactly one of IsFixedSize and IsDynamicSize is true, so each size check in
        /// ValidationError applies to only one mode.
        /// </summary>
        protected bool IsFixedSize => !IsDynamicSize;

        protected virtual bool IsFirmwareSpecific
        {
            get { return false; }
        }

        protected virtual bool IsChipSpecific
        {
            get { return false; }
        }

        public IFirmware Firmware
        {
            get { return _firmware; }
            set
            {
                _firmware = value;
                if (_firmware != null)
                {
                    // A non-null firmware clears the chip, because the chip's own firmware could
                    // differ; assigning null leaves the chip as it was.
                    _chip = null;
                }
            }
        }

        public IChip Chip
        {
            get { return _chip; }
            set
            {
                _chip = value;
                if (_chip != null)
                {
                    // A non-null chip replaces Firmware with the chip's firmware; assigning null
                    // leaves Firmware unchanged.
                    _firmware = _chip.Firmware;
                }
            }
        }

        public bool IsValid
        {
            get { return ValidationError == null; }
        }

        public virtual string ValidationError
        {
            get
            {
                // The first failing check wins, and data checks run before context checks. For
                // example, a fixed size of 4 with 3 bytes reports "has size 3 but expected 4",
                // while a dynamic size of 4 accepts 0 to 4 bytes.
                if (Data == null)
                {
                    return "Data is null";
                }
                if (IsFixedSize && Data.Length == 0)
                {
                    return "Data is empty";
                }
                if (IsDynamicSize && Data.Length > Size)
                {
                    return $"Data {HexString.ToHex(Data, "-")} size {Data.Length} is greater then maximum expected {Size}";
                }
                if (IsFixedSize && Data.Length != Size)
                {
                    return $"Data {HexString.ToHex(Data, "-")} has size {Data.Length} but expected {Size}";
                }

                if (IsFirmwareSpecific && Firmware == null)
                {
                    return "Leaf is firmware specific but Firmware property is null";
                }
                if (IsChipSpecific && Chip == null)
                {
                    return "Leaf is chip specific but Chip property is null";
                }

                return null;
            }
        }

        protected void CheckIsValid()
        {
            // Throws instead of returning a flag, so subclass getters that call this cannot go on
            // to read invalid data.
            if (!IsValid)
            {
                throw new InvalidLeafException($"Leaf data is not valid: \"{ValidationError}\". Use IsValid property before accessing another properties");
            }
        }

        public override string ToString()
        {
            // The base class name "Leaf" reduces to an empty string, so a plain Leaf prints only
            // its address.
            string addressName = GetType().Name.Replace("Leaf", string.Empty);
            string addressString = string.Join(".", BitConverter.GetBytes((uint)Address).Reverse());
            return string.IsNullOrWhiteSpace(addressName) ? addressString : $"{addressString} ({addressName})";
        }
    }
}
