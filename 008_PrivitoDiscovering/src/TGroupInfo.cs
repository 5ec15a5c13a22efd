/*
 * Holds one TGroup: its id, its adaptor bitmap and its partner group id. The port number is
 * derived from the id rather than stored.
 */
using Privito.Common;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class TGroupInfo
    {
        public ushort Id { get; set; }
        /// <summary>
        /// Drops the low six bits of the id, so Id 130 gives 130 &gt;&gt; 6 = 2.
        /// </summary>
        public ushort PortId { get { return (ushort)(Id >> 6); } }
        public TAdaptorBitmap TAdaptorBitmap { get; set; }
        public ushort PartnerTGroupId { get; set; }

        public TGroupInfo()
        { }

        public TGroupInfo(ushort id, uint bitmap)
            : this(id, new TAdaptorBitmap(bitmap))
        { }

        public TGroupInfo(ushort id, TAdaptorBitmap bitmap)
        {
            Id = id;
            TAdaptorBitmap = bitmap;
        }
    }
}
