/*
 * Holds one poll reading of a BIST generator.
 */
namespace ValUE.Business.Bist
{
    public class BistGeneratorSample
    {
        public uint? NumberOfSentPackets { get; set; }
        public bool BistEnabled { get; set; }
    }
}
