/*
 * Holds one session between two endpoints, each given by a MAC address, a TGroup id and an adaptor
 * type. It also carries a session id, duplicate markers, and three throughput and burst-size pairs
 * that are set only through properties.
 */
using Privito.Common;
using Privito.Communication;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class SessionInfo
    {
        public SessionInfo()
        { }

        /// <summary>
        /// Uses the given type for the first endpoint and its GetPartnerType result for the second,
        /// reordering the arguments for the full constructor.
        /// </summary>
        public SessionInfo(TAdaptorType type, MacAddress mac1, ushort group1, MacAddress mac2, ushort group2)
            : this(mac1, group1, type, mac2, group2, type.GetPartnerType())
        { }

        public SessionInfo(MacAddress mac1, ushort group1, TAdaptorType type1, MacAddress mac2, ushort group2, TAdaptorType type2)
        {
            Mac1 = mac1;
            TGroup1 = group1;
            TAdaptor1 = type1;

            Mac2 = mac2;
            TGroup2 = group2;
            TAdaptor2 = type2;
        }

        public byte SID { get; set; }
        public MacAddress Mac1 { get; set; }
        public ushort TGroup1 { get; set; }
        public TAdaptorType TAdaptor1 { get; set; }
        public MacAddress Mac2 { get; set; }
        public ushort TGroup2 { get; set; }
        public TAdaptorType TAdaptor2 { get; set; }
        public byte IsDuplicated { get; set; }
        public byte DuplicatedSID { get; set; }
        public ushort Throughput1 { get; set; }
        public ushort BurstSize1 { get; set; }
        public ushort Throughput2 { get; set; }
        public ushort BurstSize2 { get; set; }
        public ushort Throughput3 { get; set; }
        public ushort BurstSize3 { get; set; }
    }
}
