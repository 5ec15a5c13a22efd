/*
 * Splits a MultipleLog message payload into its length-prefixed records; any other message type
 * yields an empty list.
 */
using System.Collections.Generic;

namespace Privito.Communication.Rif
{
    public static class RifMessageHelper
    {
        public static List<byte[]> SplitMultipleLog(this RifMessage message)
        {
            List<byte[]> output = new List<byte[]>();

            if (message.Type == RifMessageType.MultipleLog)
            {
                int curIdx = 0;
                while (curIdx < message.Payload.Length)
                {
                    // Each record is a length byte followed by that many bytes, so a payload of 2,
                    // A, B, 1, C gives the records A, B and C.
                    byte curSize = message.Payload[curIdx];
                    byte[] curArr = new byte[curSize];
                    System.Array.Copy(message.Payload, curIdx + 1, curArr, 0, curSize);

                    output.Add(curArr);

                    curIdx += (curSize + 1);
                }
            }

            return output;
        }
    }
}
