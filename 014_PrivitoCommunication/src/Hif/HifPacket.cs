using System;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication.Vcp;

namespace Privito.Communication.Hif
{
    /// <summary>
    /// A HIF leaf request or reply: a VCP TLV whose type is the command and whose value is leaf
    /// address (4), leaf size (2), body and return code (2). Layout in VcpFrame.cs.
    /// </summary>
    public class HifPacket : VcpTlv
    {
        private const int BodyOffset = 6;
        private const int RetCodeLength = 2;

        public HifPacket(byte[] bytes)
            : base(bytes)
        {
            if (Value.Length < BodyOffset + RetCodeLength)
            {
                throw new VcpParseException($"HIF packet value of {Value.Length} bytes is too short.", bytes);
            }
        }

        private HifPacket(HifCommandType command, byte[] value)
            : base((ushort)command, value)
        {
        }

        public HifCommandType CommandType => (HifCommandType)Type;

        public uint LeafAddress => ByteConverter.ToUInt32(Value, 0);

        public ushort LeafSize => ByteConverter.ToUInt16(Value, 4);

        /// <summary>
        /// The body: the data of a Set request or of a reply.
        /// </summary>
        public byte[] LeafData => Value.Skip(BodyOffset).Take(Value.Length - BodyOffset - RetCodeLength).ToArray();

        /// <summary>
        /// The body of a GetP request.
        /// </summary>
        public byte[] ParameterData => LeafData;

        public HifReturnCode RetCode => (HifReturnCode)ByteConverter.ToUInt16(Value, Value.Length - RetCodeLength);

        /// <summary>
        /// Any code but CommandReady is a failure, CommandNotReady included (retry policies catch
        /// that one).
        /// </summary>
        public void ThrowIfRetCodeIsNegative()
        {
            if (RetCode != HifReturnCode.CommandReady)
            {
                throw new HifReturnCodeException(this);
            }
        }

        public static HifPacket CreateGetRequest(uint leaf, ushort size)
        {
            return CreateRequest(HifCommandType.Get, leaf, size, null, null);
        }

        public static HifPacket CreateGetPRequest(uint leaf, ushort size, byte[] parameter)
        {
            return CreateRequest(HifCommandType.GetP, leaf, size, parameter, null);
        }

        public static HifPacket CreateSetRequest(uint leaf, byte[] data)
        {
            return CreateRequest(HifCommandType.Set, leaf, (ushort)data.Length, null, data);
        }

        /// <summary>
        /// The body is the parameter for GetP, the data for Set, and nothing for Get.
        /// </summary>
        public static HifPacket CreateRequest(HifCommandType command, uint leaf, ushort size, byte[] parameter, byte[] data)
        {
            var body = command == HifCommandType.GetP ? parameter : command == HifCommandType.Set ? data : null;
            return Create(command, leaf, size, body, HifReturnCode.Placeholder);
        }

        /// <summary>
        /// Any packet, a reply included.
        /// </summary>
        public static HifPacket Create(HifCommandType command, uint leaf, ushort size, byte[] body, HifReturnCode retCode)
        {
            var value = ByteConverter.GetBytes(leaf)
                .Concat(ByteConverter.GetBytes(size))
                .Concat(body ?? Array.Empty<byte>())
                .Concat(ByteConverter.GetBytes((ushort)retCode))
                .ToArray();
            return new HifPacket(command, value);
        }
    }

    /// <summary>
    /// The chip answered a HIF request with a return code other than CommandReady.
    /// </summary>
    public class HifReturnCodeException : Exception
    {
        public HifReturnCodeException(HifPacket packet)
            : base($"HIF return code 0x{(ushort)packet.RetCode:X4} ({packet.RetCode}) for {packet.CommandType} of leaf 0x{packet.LeafAddress:X}.")
        {
            Code = packet.RetCode;
        }

        public HifReturnCode Code { get; }
    }
}
