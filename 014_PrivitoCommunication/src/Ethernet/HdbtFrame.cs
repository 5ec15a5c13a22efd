/*
 * Defines an HDBT frame as a 2-byte protocol-type header followed by the payload bytes. Serialize
 * writes the header and then the payload, and Deserialize reads the first two bytes as the header
 * and the rest as the payload. The header value passes through ByteUtils.ConvertEndianness on the
 * way out and again on the way in, so the two directions mirror each other.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Utils;

namespace Privito.Communication.Ethernet
{
    public class HdbtHeader
    {
        public static readonly int Length = 2;

        public HdbtProtocolType Protocol { get; private set; }

        public HdbtHeader(HdbtProtocolType protocol)
        {
            Protocol = protocol;
        }

        public byte[] Serialize()
        {
            // The protocol value is narrowed to ushort, so only its low 16 bits go into the two
            // header bytes.
            return BitConverter.GetBytes(ByteUtils.ConvertEndianness((ushort)Protocol));
        }

        public static HdbtHeader Deserialize(byte[] data)
        {
            // Input shorter than the two header bytes is rejected, and any extra bytes are ignored
            // here.
            if (data == null || data.Length < Length)
            {
                throw new ArgumentException("Incorrect data for deserialize HDBT Header");
            }

            byte[] serializedHeader = new byte[Length];
            Buffer.BlockCopy(data, 0, serializedHeader, 0, Length);

            return new HdbtHeader((HdbtProtocolType)ByteUtils.ConvertEndianness(BitConverter.ToUInt16(serializedHeader, 0)));
        }
    }

    public class HdbtFrame
    {
        public HdbtHeader Header { get; private set; }

        public byte[] Payload { get; private set; }

        public HdbtFrame(HdbtProtocolType protocol, byte[] payload)
            : this(new HdbtHeader(protocol), payload)
        { }

        private HdbtFrame(HdbtHeader header, byte[] payload)
        {
            Header = header;
            Payload = payload;
        }

        public byte[] Serialize()
        {
            var rawData = new List<byte>();

            rawData.AddRange(Header.Serialize());
            // Payload must be non-null, since AddRange rejects null.
            rawData.AddRange(Payload);

            return rawData.ToArray();
        }

        public static HdbtFrame Deserialize(byte[] data)
        {
            var header = HdbtHeader.Deserialize(data);

            // Everything after the header is payload, so 2 bytes of input give an empty payload.
            var payloadLen = data.Length - HdbtHeader.Length;
            var payload = new byte[payloadLen];
            Buffer.BlockCopy(data, HdbtHeader.Length, payload, 0, payloadLen);

            return new HdbtFrame(header, payload);
        }
    }
}
