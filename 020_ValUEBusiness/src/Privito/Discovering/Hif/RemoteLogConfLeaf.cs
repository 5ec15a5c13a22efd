/*
 * A nine-byte leaf that carries a remote log target. Byte 0 is the output port index, followed by
 * the MAC bytes and then a two-byte ID. Init builds that layout, and each getter calls
 * CheckIsValid before reading back its own slice.
 */
using Privito.Communication;
using Privito.Common.Bytes;
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class RemoteLogConfLeaf : Leaf
    {
        /// <summary>
        /// Init an empty instance
        /// </summary>
        public RemoteLogConfLeaf() : base(LeafAddresses.RemoteLogConf, 9)
        {
        }

        /// <summary>
        /// Init instance and set data
        /// </summary>
        public RemoteLogConfLeaf(byte outputPortIndex, MacAddress mac, UInt16 abNetOrSubsystemId) : base(LeafAddresses.RemoteLogConf, 9)
        {
            Init(outputPortIndex, mac, abNetOrSubsystemId);
        }

        public void Init(byte outputPortIndex, MacAddress mac, UInt16 abNetOrSubsystemId)
        {
            var bytes = new List<byte>();
            bytes.Add(outputPortIndex);
            bytes.AddRange(mac.Bytes);
            // BitConverter uses host byte order and the bytes are then reversed, so on a
            // little-endian host 0x1234 is stored as 0x12 followed by 0x34.
            bytes.AddRange(BitConverter.GetBytes(abNetOrSubsystemId).Reverse());
            Data = bytes.ToArray();
        }

        /// <summary>
        /// Output MAC Port
        /// </summary>
        public byte OutputPortIndex
        {
            get
            {
                CheckIsValid();
                return Data[0];
            }
        }

        /// <summary>
        /// Remote Port MAC
        /// </summary>
        public MacAddress Mac
        {
            get
            {
                CheckIsValid();
                // Each read builds a new MacAddress from the bytes that follow the port index.
                return new MacAddress(Data.Skip(1).Take(MacAddress.Length).ToArray());
            }
        }

        /// <summary>
        /// Remote Port AbNet ?
        /// </summary>
        public UInt16 AbNetOrSubsystemId
        {
            get
            {
                CheckIsValid();
                var bytes = new ByteReader(Data);
                // Skips the port byte and the MAC to reach the ID.
                bytes.ReadBytes(1 + MacAddress.Length);
                return bytes.ReadUInt16();
            }
        }
    }
}
