using System;
using System.IO;

namespace BuddyUpdater {
    /// <summary>
    /// Transfer frames between the updater and the main controller. Layout (integers little-endian):
    ///   0       0xA5 start byte
    ///   1       command code
    ///   2..5    first argument (int32)
    ///   6..9    second argument (int32)
    ///   10..11  payload length n (uint16, at most MaxPayload)
    ///   12..    payload, n bytes
    ///   12+n    checksum: makes the bytes from the command code through the checksum sum to 0 (mod 256)
    /// Commands: Begin (a: target, bit 0 clear for the main controller and set for the video
    /// processor, ORed with Firmware.Flag; b: image length), Data (a: address, b: payload length),
    /// End (a: CRC-32 of the image, b: image length). The unit answers each frame with Ack, or Nak
    /// when it refuses it.
    /// </summary>
    public static class Protocol {
        public const byte Start = 0xA5, Begin = 0x01, Data = 0x02, End = 0x03, Ack = 0x08, Nak = 0x09;
        public const int HeaderLength = 12, MaxPayload = 1024;

        public static byte[] Command(byte code, int a, int b) { return Frame(code, a, b, new byte[0], 0, 0); }

        public static byte[] Frame(byte code, int a, int b, byte[] payload, int offset, int count) {
            if (count > MaxPayload) throw new ArgumentOutOfRangeException("count");
            var frame = new byte[HeaderLength + count + 1];
            frame[0] = Start; frame[1] = code;
            Array.Copy(BitConverter.GetBytes(a), 0, frame, 2, 4);
            Array.Copy(BitConverter.GetBytes(b), 0, frame, 6, 4);
            Array.Copy(BitConverter.GetBytes((ushort)count), 0, frame, 10, 2);
            Array.Copy(payload, offset, frame, HeaderLength, count);
            int sum = 0;
            for (int i = 1; i < frame.Length - 1; i++) sum += frame[i];
            frame[frame.Length - 1] = (byte)-sum;
            return frame;
        }

        /// <summary>Payload length given by a frame's header.</summary>
        public static int PayloadLength(byte[] header) { return BitConverter.ToUInt16(header, 10); }

        /// <summary>Command code of a complete, well-formed frame.</summary>
        public static byte Code(byte[] frame) {
            if (frame == null || frame.Length < HeaderLength + 1 || frame[0] != Start || frame.Length != HeaderLength + PayloadLength(frame) + 1) throw new IOException("The Buddy sent an incomplete reply.");
            int sum = 0;
            for (int i = 1; i < frame.Length; i++) sum += frame[i];
            if ((sum & 0xff) != 0) throw new IOException("The Buddy sent a corrupted reply.");
            return frame[1];
        }
    }
}
