using System;
using Privito.Discovering.Hif;
using Privito.Leaves;

namespace ValUE.Business.Hif
{
    public class TbaRecordingModeLeaf : Leaf
    {
        public TbaRecordingModeLeaf()
            : base(LeafAddresses.TbaRecordingMode, 1)
        {
        }
        public TbaRecordingModeLeaf(TbaMode mode)
            : base(LeafAddresses.TbaRecordingMode, 1)
        {
            Init(mode);
        }

        /// <summary>
        /// Stores the mode's numeric value as a single byte.
        /// </summary>
        public void Init(TbaMode mode)
        {
            Data = new byte[] { Convert.ToByte(mode) };
        }

        public TbaMode Mode
        {
            get
            {
                // Unlike most getters, there is no validity check before reading Data.
                return (TbaMode)this.Data[0];
            }
        }

        public static TbaRecordingModeLeaf Enable()
        {
            //TBA Enable (0x01) mode. 
            //TBA will enable reading out of the specified test bus.
            return new TbaRecordingModeLeaf((TbaMode)0x01);
        }

        public static TbaRecordingModeLeaf Disable()
        {
            //TBA Disable (0x00) mode. 
            //TBA will disable reading out of the specified test bus.
            return new TbaRecordingModeLeaf((TbaMode)0x00);
        }
    }
}
