/*
 * Three one-byte enable leaves, for HDMI overall, HDMI in and HDMI out, which differ only in leaf
 * address. Each IsEnabled uses Convert.ToBoolean, so any nonzero byte reads as true, unlike the ==
 * 1 tests in the HDCP leaves.
 */
using System;

using Privito.Leaves;

namespace Privito.Discovering.Hif.Leaves
{
    public class HdmiEnabledLeaf : Leaf
    {
        public HdmiEnabledLeaf() : base(LeafAddresses.HdmiEnabled, 1) { }
        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }

    public class HdmiInEnabledLeaf : Leaf
    {
        public HdmiInEnabledLeaf() : base(LeafAddresses.HdmiInEnabled, 1) { }
        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }

    public class HdmiOutEnabledLeaf : Leaf
    {
        public HdmiOutEnabledLeaf() : base(LeafAddresses.HdmiOutEnabled, 1) { }
        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
