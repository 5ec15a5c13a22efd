/*
 * Holds one raw speaker-mapping byte for the Aie input. The constructor stores it as Data[0], and
 * Mapping returns it unchanged once CheckIsValid passes.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieInSpeakersMappingLeaf : Leaf
    {
        public AieInSpeakersMappingLeaf()
            : base(LeafAddresses.AieInSpeakersMapping, 1)
        { }

        public AieInSpeakersMappingLeaf(Byte mapping)
            : base(LeafAddresses.AieInSpeakersMapping, 1)
        {
            Data = new byte[] { mapping };
        }

        public Byte Mapping
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
