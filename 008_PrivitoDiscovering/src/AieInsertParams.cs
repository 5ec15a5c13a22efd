/*
 * Raw byte codes for the sample frequency and word length of an inserted audio stream.
 */
namespace Privito.Discovering
{
    public class AieInsertParams
    {
        public byte AudioStreamSampleFreq { get; set; }
        public byte AudioStreamWordLength { get; set; }
    }
}
