/*
 * Holds one RIF frame's type byte and payload, rejecting any type byte outside the four accepted
 * message types, and offers a one-shot parse of a byte array through a fresh RifParser.
 */
using System;

namespace Privito.Communication.Rif
{
    public class RifMessage
    {
        public RifMessageType Type { get; }
        public byte[] Payload { get; }

        public RifMessage(RifMessageType type, byte[] payload)
            : this((byte)type, payload)
        { }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a type byte IsValidMessageType rejects and
        /// ArgumentNullException for a null payload; an empty payload is accepted.
        /// </summary>
        public RifMessage(byte type, byte[] payload)
        {
            if (!IsValidMessageType(type))
            {
                throw new ArgumentOutOfRangeException(nameof(type));
            }
            Type = (RifMessageType)type;
            Payload = payload ?? throw new ArgumentNullException();
        }

        public static bool IsValidMessageType(byte symbol)
        {
            return symbol == (byte)RifMessageType.Log ||
                   symbol == (byte)RifMessageType.Vcp ||
                   symbol == (byte)RifMessageType.MultipleVcp ||
                   symbol == (byte)RifMessageType.MultipleLog;
        }
        
        /// <summary>
        /// Only the first complete frame is returned and later frames in the input are dropped;
        /// input longer than the parser's default 10000-byte buffer makes AppendBytes throw.
        /// </summary>
        public static bool TryParse(byte[] input, out RifMessage message)
        {
            var parser = new RifParser();
            parser.AppendBytes(input);
            var messages = parser.Parse();
            if (messages.Length > 0)
            {
                message = messages[0];
                return true;
            }
            message = null;
            return false;
        }
    }
}
