/*
 * Carries the configured HDCP engine type. The constructor writes the serialized HdcpEngineType
 * followed by a zero byte into Data. HdcpTypeCofigured returns the raw Data[0] without mapping it
 * back to HdcpEngineType.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class ConfigHdcpEngineLeaf : Leaf
    {
        public ConfigHdcpEngineLeaf()
            : base(LeafAddresses.ConfigHdcpEngine, 1)
        { }

        public ConfigHdcpEngineLeaf(HdcpEngineType engine)
            : base(LeafAddresses.ConfigHdcpEngine, 1)
        {
            Data = new byte[] { HdcpEngineTypeExtensions.Serialize(engine), 0 };
        }

        public Byte HdcpTypeCofigured
        {
            get
            {
                CheckIsValid();

                return Data[0];
            }
        }
    }
}
