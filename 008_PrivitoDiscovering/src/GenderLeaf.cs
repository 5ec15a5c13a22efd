/*
 * Maps a leaf's first data byte, after the base validity check, to a chip gender: 0 gives Slave, 1
 * Master and 2 Timecode, while any other byte throws ArgumentException instead of yielding an
 * undefined enum value.
 */
namespace Privito.Discovering
{
    using System;
    using Privito.Abstractions;
    using Privito.Discovering.Hif;

    public class GenderLeaf : Leaf
    {
        public GenderLeaf()
            : base(LeafAddresses.Gender, 0x01)
        {
        }

        public ChipGender Gender
        {
            get
            {
                this.CheckIsValid();

                switch (this.Data[0])
                {
                    case 0: return ChipGender.Slave;
                    case 1: return ChipGender.Master;
                    case 2: return ChipGender.Timecode;
                    default: throw new ArgumentException($"Vs3kGender value = {this.Data[0]} is not supported");
                }
            }
        }
    }
}
