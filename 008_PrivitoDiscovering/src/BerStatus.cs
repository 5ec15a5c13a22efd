/*
 * Five nullable byte readings that can only be set through the constructor. Any of them may be
 * null, and default(BerStatus) has all five null.
 */
namespace Privito.Discovering
{
    public struct BerStatus
    {
        public byte? Total { get; private set; }
        public byte? Video { get; private set; }
        public byte? Audio { get; private set; }
        public byte? Blank { get; private set; }
        public byte? Control { get; private set; }

        public BerStatus(byte? total, byte? video, byte? audio, byte? blank, byte? control)
            : this()
        {
            Total = total;
            Video = video;
            Audio = audio;
            Blank = blank;
            Control = control;
        }
    }
}
