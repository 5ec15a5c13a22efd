/*
 * Holds one raw speaker-mapping byte for the Aie output. The constructor stores it as Data[0], and
 * Mapping returns it unchanged after CheckIsValid.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieOutSpeakersMappingLeaf : Leaf
    {
        public AieOutSpeakersMappingLeaf()
            : base(LeafAddresses.AieOutSpeakersMapping, 1)
        { }

        public AieOutSpeakersMappingLeaf(Byte mapping)
            : base(LeafAddresses.AieOutSpeakersMapping, 1)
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
