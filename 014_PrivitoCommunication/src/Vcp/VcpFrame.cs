using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;

namespace Privito.Communication.Vcp
{
    // The VCP frame. Both ends (the host here and a chip) build and read it with these classes.
    // Multi-byte fields are big-endian.
    //
    //   offset  size  field
    //   0       1     start byte 0x7E
    //   1       6     MAC of the addressed chip (all zero: the chip on this port)
    //   7       2     TPG
    //   9       1     options (VcpOptions): ChecksumExists 0x01, SubsystemIdExists 0x04
    //   10      1     number of TLVs that follow the header
    //   11      1     sub type, 0xC1
    //   12      1     payload type (VcpType, HostIf = 0: the TLVs are HIF packets)
    //   13      2     subsystem id; present only with SubsystemIdExists
    //   15 (13) 1     return code (VcpReturnCode); 0 in requests, the chip's verdict on the frame in replies
    //   16 (14) ...   the TLVs: type (2), length (2, counting type and length), value
    //   last    1     checksum, present only with ChecksumExists: the 8-bit sum of all bytes before it
    //
    // A HIF packet (HifPacket) is a TLV whose type is the HifCommandType and whose value is the leaf
    // address (4), the leaf size (2), a body (the data of a Set request or of a reply, the parameter
    // of a GetP request) and the HIF return code (2; Placeholder 0 in requests). A reply repeats the
    // request's type, address and size; a Set reply has no body.
    //
    // Example (ServerCommandValue): 7E 000000000000 0000 04 01 C1 00 FFFF 00 | 0000 000C 00010300 0008 0000
    // is a Get of the 8 bytes of leaf 0x010300 from the chip on the port; the reply of a Set with
    // the same header is 28 bytes ending in the return code 0064 (CommandReady).

    /// <summary>
    /// The fixed part of a VCP frame (layout above).
    /// </summary>
    public class VcpFrameHeader
    {
        public const byte StartByte = 0x7E;
        public const byte DefaultSubType = 0xC1;

        public VcpAddress Address { get; set; }

        public VcpOptions Options { get; set; } = VcpOptions.SubsystemIdExists;

        public byte TlvCount { get; set; }

        public byte SubType { get; set; } = DefaultSubType;

        public VcpType PayloadType { get; set; } = VcpType.HostIf;

        public VcpReturnCode RetCode { get; set; }

        public bool SubsystemIdExists => (Options & VcpOptions.SubsystemIdExists) != 0;

        public bool ChecksumExists => (Options & VcpOptions.ChecksumExists) != 0;

        public int Length => GetLength(Options);

        /// <summary>
        /// Any code but Acknowledgement is a failure of the frame.
        /// </summary>
        public void ThrowIfRetCodeIsNegative()
        {
            if (RetCode != VcpReturnCode.Acknowledgement)
            {
                throw new VcpReturnCodeException(RetCode);
            }
        }

        public byte[] Serialize()
        {
            var bytes = new List<byte> { StartByte };
            bytes.AddRange((Address.Mac ?? MacAddress.Empty).Bytes);
            bytes.AddRange(ByteConverter.GetBytes(Address.Tpg));
            bytes.AddRange(new[] { (byte)Options, TlvCount, SubType, (byte)PayloadType });
            if (SubsystemIdExists)
            {
                bytes.AddRange(ByteConverter.GetBytes(Address.SubsystemId));
            }

            bytes.Add((byte)RetCode);
            return bytes.ToArray();
        }

        public static VcpFrameHeader Parse(byte[] bytes)
        {
            if (bytes.Length < GetLength(VcpOptions.None) || bytes[0] != StartByte || bytes.Length < GetLength((VcpOptions)bytes[9]))
            {
                throw new VcpParseException("Not a VCP frame header.", bytes);
            }

            var options = (VcpOptions)bytes[9];
            var subsystemExists = (options & VcpOptions.SubsystemIdExists) != 0;
            var subsystemId = subsystemExists ? ByteConverter.ToUInt16(bytes, 13) : VcpAddress.DefaultSubsystemId;
            return new VcpFrameHeader
            {
                Address = new VcpAddress(new MacAddress(bytes.Skip(1).Take(MacAddress.Length).ToArray()), ByteConverter.ToUInt16(bytes, 7), subsystemId),
                Options = options,
                TlvCount = bytes[10],
                SubType = bytes[11],
                PayloadType = (VcpType)bytes[12],
                RetCode = (VcpReturnCode)bytes[subsystemExists ? 15 : 13],
            };
        }

        internal static int GetLength(VcpOptions options) => (options & VcpOptions.SubsystemIdExists) != 0 ? 16 : 14;
    }

    public class VcpFrame
    {
        public VcpFrame(VcpAddress address, params VcpTlv[] tlvs)
            : this(new VcpFrameHeader { Address = address }, tlvs)
        {
        }

        /// <summary>
        /// The header's TLV count is set from the TLVs given.
        /// </summary>
        public VcpFrame(VcpFrameHeader header, params VcpTlv[] tlvs)
        {
            Header = header;
            Tlvs = tlvs;
            Header.TlvCount = (byte)tlvs.Length;
        }

        public VcpFrame(byte[] bytes)
        {
            var length = GetLength(bytes);
            if (length < 0)
            {
                throw new VcpParseException("Incomplete VCP frame.", bytes);
            }

            Header = VcpFrameHeader.Parse(bytes);
            var end = length - (Header.ChecksumExists ? 1 : 0);
            if (Header.ChecksumExists && bytes[end] != Sum(bytes, end))
            {
                throw new VcpParseException("Wrong VCP frame checksum.", bytes);
            }

            Tlvs = VcpTlv.Split(bytes.Skip(Header.Length).Take(end - Header.Length).ToArray());
        }

        public VcpFrameHeader Header { get; }

        public IReadOnlyList<VcpTlv> Tlvs { get; }

        /// <summary>
        /// The first TLV; null when the frame has none.
        /// </summary>
        public VcpTlv Payload => Tlvs.FirstOrDefault();

        public byte[] Bytes
        {
            get
            {
                var bytes = Header.Serialize().Concat(Tlvs.SelectMany(x => x.Bytes)).ToArray();
                return Header.ChecksumExists ? bytes.Concat(new[] { Sum(bytes, bytes.Length) }).ToArray() : bytes;
            }
        }

        /// <summary>
        /// The length of the frame that starts the bytes, as its header and TLV lengths give it,
        /// or -1 while the bytes do not hold it all yet.
        /// </summary>
        public static int GetLength(byte[] bytes)
        {
            if (bytes.Length < 10 || bytes.Length < VcpFrameHeader.GetLength((VcpOptions)bytes[9]))
            {
                return -1;
            }

            var header = VcpFrameHeader.Parse(bytes);
            var length = header.Length;
            for (var i = 0; i < header.TlvCount; i++)
            {
                var tlvLength = VcpTlv.GetLength(bytes, length);
                if (tlvLength < VcpTlv.HeaderLength)
                {
                    return -1;
                }

                length += tlvLength;
            }

            length += header.ChecksumExists ? 1 : 0;
            return length <= bytes.Length ? length : -1;
        }

        private static byte Sum(byte[] bytes, int count) => (byte)bytes.Take(count).Sum(x => x);
    }
}
