/*
 * Reads the recording-done leaf and reports its first byte as a ready flag, where any nonzero
 * value means ready.
 */
using System;
using Privito.Discovering.Hif;

namespace ValUE.Business.Hif
{
    public class TbaRecordingDoneLeaf : Leaf
    {
        public TbaRecordingDoneLeaf()
            : base(LeafAddresses.TbaRecordingDone, 1)
        {
        }

        public bool IsReady
        {
            get
            {
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
