/*
 * Reads the chip enabled subsystems leaf and packs three flags from its second byte into a
 * ChipSubsystemsStatus.
 */
using Privito.Leaves;
using Privito.Common.Bytes;
using Privito.Communication.Utils;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class ChipEnabledSubsystemsLeaf : Leaf
    {
        public ChipEnabledSubsystemsLeaf() : base(LeafAddresses.ChipEnabledSubsystems, 2) { }
        /// <summary>
        /// This special request form sets size 3 and adds a one-byte parameter of zero, replacing
        /// the default size of 2.
        /// </summary>
        public void InitLocalDanRemoteVs3kSpecialCase()
        {
            Size = 3;
            Parameter = new byte[1]; // LSB = 0
        }

        protected override bool IsDynamicSize => true;
        /// <summary>
        /// Flags come from Data[1]: 0x2 for HdbtEnabled, 0x4 for HdiIPortEnabled and 0x8 for
        /// HdiOPortEnabled. A byte of 0x0A sets the first and third.
        /// </summary>
        public bool HdbtEnabled
        {
            get
            {
                CheckIsValid();
                return (Data[1] & 0x2) == 0x2;
            }
        }
        public bool HdiIPortEnabled
        {
            get
            {
                CheckIsValid();
                return (Data[1] & 0x4) == 0x4;
            }
        }
        public bool HdiOPortEnabled
        {
            get
            {
                CheckIsValid();
                return (Data[1] & 0x8) == 0x8;
            }
        }
        public bool TGroupEnabled(byte TGroupIndex)
        {
            return true;
        }

        /// <summary>
        /// Each property calls CheckIsValid, so an invalid leaf fails here just as it does when
        /// reading a flag.
        /// </summary>
        public ChipSubsystemsStatus ParseStatus()
        {
            return new ChipSubsystemsStatus(HdbtEnabled, HdiIPortEnabled, HdiOPortEnabled);
        }
    }
}
