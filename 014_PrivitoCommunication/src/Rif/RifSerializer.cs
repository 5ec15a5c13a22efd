/*
 * Converts between RifMessage objects and RIF frames laid out as ESC, type byte, payload with
 * every ESC byte doubled, ESC, END. Serialize builds the frame in one pass and can append a stub
 * of three zero bytes. Deserialize checks the header and trailer, validates the escaping and
 * unescapes the payload, returning null for any malformed frame.
 */
using System;

namespace Privito.Communication.Rif
{
    public class RifSerializer
    {
        private const byte ESC_SYMBOL = 0x1B;
        private const byte END_FRAME_SYMBOL = 0xB0;

        public static byte[] Serialize(RifMessage message, bool addStub = true)
        {
            return Serialize(message.Type, message.Payload, addStub);
        }

        public static byte[] Serialize(RifMessageType type, byte[] payload, bool addStub = true)
        {
            var escCount = CalculateEscapedSymbolsCount(payload);

            // Four framing bytes, the payload, and one extra byte per ESC: for payload 41 1B,
            // escCount is 1, msgLength 7 and the output 1B T 41 1B 1B 1B B0, or 10 bytes with the
            // stub.
            int msgLength = 4 + payload.Length + escCount;
            int bufferSize = msgLength + (addStub ? 3 : 0);

            byte[] output = new byte[bufferSize];
            for (int i = 0; i < bufferSize; i++)
                output[i] = 0;

            output[0] = ESC_SYMBOL;
            output[1] = (byte)type;
            // payload
            output[msgLength - 2] = ESC_SYMBOL;
            output[msgLength - 1] = 0xB0;

            // skipIdx counts ESC bytes already doubled, shifting each later payload byte one slot
            // right per earlier ESC.
            var skipIdx = 0;
            for (int i = 0; i < payload.Length; i++)
            {
                if (payload[i] == ESC_SYMBOL)
                {
                    output[2 + i + skipIdx] = ESC_SYMBOL;
                    skipIdx++;
                }
                output[2 + i + skipIdx] = payload[i];
            }
            return output;
        }

        public static RifMessage Deserialize(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("RifSerializer.Deserialize(): packet == null");
            }

            // A frame with an empty payload is exactly four bytes; a packet still carrying the
            // three-byte stub fails the trailer check and returns null.
            if (packet.Length < 4)
            {
                return null;
            }

            if (!CheckRifHeaders(packet))
            {
                return null;
            }

            var messageType = (RifMessageType)packet[1];
            if (!ValidateAndCountEscapedSymbolsInPayload(packet, out int escapedSybols))
            {
                return null;
            }

            // Each escape pair adds one byte, so the 7-byte frame above gives 7 - 4 - 1 = 2
            // payload bytes.
            var payloadLength = packet.Length - 4 - escapedSybols;

            var payloadArray = new byte[payloadLength];

            // payload
            var escSkip = 2;

            for (int i = 0; i < payloadLength; i++)
            {
                // On an ESC the first byte of the pair is skipped and the second copied; the
                // earlier validation guarantees that second byte is also ESC.
                if (packet[i + escSkip] == ESC_SYMBOL)
                {
                    escSkip++;
                }
                payloadArray[i] = packet[i + escSkip];
            }

            return new RifMessage(messageType, payloadArray);
        }

        private static int CalculateEscapedSymbolsCount(byte[] packet)
        {
            var result = 0;
            foreach (var value in packet)
            {
                if (value == ESC_SYMBOL)
                {
                    result++;
                }
            }
            return result;
        }

        private static bool CheckRifHeaders(byte[] packet)
        {
            // Check back escape and end symbols
            if (packet[0] != ESC_SYMBOL
                || packet[packet.Length - 2] != ESC_SYMBOL
                || packet[packet.Length - 1] != END_FRAME_SYMBOL)
            {
                return false;
            }

            return RifMessage.IsValidMessageType(packet[1]);
        }

        private static bool ValidateAndCountEscapedSymbolsInPayload(byte[] fullPacket, out int escapedSybolsCount)
        {
            escapedSybolsCount = 0;
            // Check in payload
            var lastEarlierPayloadSymbol = fullPacket.Length - 3; // Because last two symbols is END and skip some symbols at begining and end

            // Scans positions 2 through Length - 3, the payload region; an ESC at the last payload
            // position could only pair with the trailer ESC, so it is rejected.
            for (int idx = 2/*Skip start symbols*/; idx <= lastEarlierPayloadSymbol; idx++)
            {
                if (fullPacket[idx] == ESC_SYMBOL)
                {
                    // An ESC symbol inside the payload must be followed by another ESC symbol within the payload
                    if (fullPacket[idx + 1] != ESC_SYMBOL || idx == lastEarlierPayloadSymbol)
                    {
                        return false;
                    }

                    escapedSybolsCount++;
                    idx++;
                }
            }
            return true;
        }
    }
}
