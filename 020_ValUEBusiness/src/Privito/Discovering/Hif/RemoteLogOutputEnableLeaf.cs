/*
 * A one-byte leaf holding an on or off flag for remote log output, which Init writes as 1 or 0.
 */
using System;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RemoteLogOutputEnableLeaf : Leaf
    {
        /// <summary>
        /// Init an empty instance
        /// </summary>
        public RemoteLogOutputEnableLeaf() : base(LeafAddresses.RemoteLogOutputEnable, 1)
        {
        }

        /// <summary>
        /// Init instance and set data
        /// </summary>
        public RemoteLogOutputEnableLeaf(bool isEnabled) : base(LeafAddresses.RemoteLogOutputEnable, 1)
        {
            Init(isEnabled);
        }

        public void Init(bool isEnabled)
        {
            Data = new byte[]
            {
                Convert.ToByte(isEnabled),
            };
        }

        /// <summary>
        /// Enable sending
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Any nonzero byte reads as enabled, so a device value of 2 also returns true.
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
