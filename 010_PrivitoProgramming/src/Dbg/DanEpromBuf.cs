/*
 * Fixed 128-byte staging buffer for one Dan EEPROM block; Size counts the valid bytes, and indices
 * past 127 throw from the array.
 */
namespace Privito.Programming.Dbg
{
    internal class DanEpromBuf
    {
        private const int EPROM_MAX_SIZE = 128;

        public DanEpromBuf()
        {
            Data = new byte[EPROM_MAX_SIZE];
            Size = 0;
        }

        public byte this[int i]
        {
            get { return Data[i]; }
            set { Data[i] = value; }
        }

        public int Size { get; set; }

        public byte[] Data { get; private set; }
    }
}
