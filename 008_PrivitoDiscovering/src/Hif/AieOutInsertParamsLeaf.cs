/*
 * Holds the two raw Aie output insertion parameters: byte 0 is the audio stream sample frequency
 * and byte 1 is the word length. The two-argument constructor writes them in that order. The
 * getters return them undecoded after CheckIsValid.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieOutInsertParamsLeaf : Leaf
    {
        public AieOutInsertParamsLeaf()
            : base(LeafAddresses.AieOutInsertParams, 2)
        { }

        public AieOutInsertParamsLeaf(Byte audioStreamSampleFreq, Byte audioStreamWordLength)
            : base(LeafAddresses.AieOutInsertParams, 2)
        {
            Data = new byte[] { audioStreamSampleFreq, audioStreamWordLength };
        }

        public Byte AudioStreamSampleFreq
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }

        public Byte AudioStreamWordLength
        {
            get
            {
                CheckIsValid();

                return Data[1];
            }
        }
    }
}
