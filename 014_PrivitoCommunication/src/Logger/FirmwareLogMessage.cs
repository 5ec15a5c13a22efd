using System;
using System.Linq;
using System.Text;
using Privito.Common.Bytes;

namespace Privito.Communication.Logger
{
    /// <summary>
    /// One firmware log record and the time it was received. Serialized form (also used on the
    /// server wire): 8-byte timestamp (DateTime.ToBinary, big-endian) followed by the raw data.
    /// </summary>
    public class FirmwareLogMessage
    {
        public const int TimestampLength = 8;

        public FirmwareLogMessage(byte[] data)
            : this(DateTime.Now, data)
        {
        }

        public FirmwareLogMessage(DateTime timestamp, byte[] data)
        {
            Timestamp = timestamp;
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public DateTime Timestamp { get; }

        public byte[] Data { get; }

        /// <summary>
        /// The data as text; firmware writes its log lines in ASCII, trailing zeros dropped.
        /// </summary>
        public string Text => Encoding.ASCII.GetString(Data).TrimEnd('\0');

        public byte[] Serialize()
        {
            return SerializeTimestamp(Timestamp).Concat(Data).ToArray();
        }

        public static FirmwareLogMessage Deserialize(byte[] bytes)
        {
            if (bytes == null || bytes.Length < TimestampLength)
            {
                throw new ArgumentException($"Firmware log message needs at least {TimestampLength} bytes.");
            }

            return new FirmwareLogMessage(DeserializeTimestamp(bytes), bytes.Skip(TimestampLength).ToArray());
        }

        public static byte[] SerializeTimestamp(DateTime timestamp)
        {
            return ByteConverter.GetBytes((ulong)timestamp.ToBinary());
        }

        public static DateTime DeserializeTimestamp(byte[] bytes)
        {
            return DateTime.FromBinary(ByteConverter.ToInt64(bytes));
        }

        public override string ToString() => $"{Timestamp:HH:mm:ss.fff} {Text}";
    }
}
