/*
 * Reads or builds one byte whose low three bits act as independent flags. Mode returns the whole
 * byte, while each Assert property tests a single bit: bit 0 for errors, bit 1 for lost packets,
 * bit 2 for retransmissions.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class BistErrorSourceSelectionLeaf : Leaf
    {
        public BistErrorSourceSelectionLeaf() : base(LeafAddresses.BistErrorSourceSelection, 1) { }

        public BistErrorSourceSelectionLeaf(byte val) : base(LeafAddresses.BistErrorSourceSelection, 1)
        {
            Data = new[] { val };
        }

        public byte Mode
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        /// <summary>
        /// Flags combine freely; a byte of 0x05 makes AssertIfError and AssertIfRetransmission true
        /// and AssertIfLost false.
        /// </summary>
        public bool AssertIfError
        {
            get
            {
                CheckIsValid();
                return (Data[0] & 1) == 1;
            }
        }
        public bool AssertIfLost
        {
            get
            {
                CheckIsValid();
                return (Data[0] & 2) == 2;
            }
        }
        public bool AssertIfRetransmission
        {
            get
            {
                CheckIsValid();
                return (Data[0] & 4) == 4;
            }
        }
    }
}
