/*
 * Decides whether an event record passes, using filters that can be nested. Match delegates to
 * each subclass's FilterImpl. The event id and block id filters first test their own field and
 * then OR their child filters together, so a parent accepts a record only when its own test passes
 * and at least one child matches (or there are no children). The bitmap filter tests notification
 * bits and does not consult its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValUE.Business
{
    public abstract class APhyEventFilter
    {
        public APhyEventFilter()
            : this(Enumerable.Empty<APhyEventFilter>())
        {
        }

        public APhyEventFilter(IEnumerable<APhyEventFilter> filters)
        {
            Filters = filters;
        }

        public IEnumerable<APhyEventFilter> Filters { get; }

        public bool Match(APhyAppEventRecord value)
        {
            return FilterImpl(value);
        }

        protected abstract bool FilterImpl(APhyAppEventRecord value);
    }

    public class BitmapFilter : APhyEventFilter
    {
        public BitmapFilter(System.Enum bmp)
            : this(bmp, System.Linq.Enumerable.Empty<APhyEventFilter>())
        {
        }

        public BitmapFilter(System.Enum bmp, IEnumerable<APhyEventFilter> filters)
            : base(filters)
        {
            Bmp = bmp;
            var type = bmp.GetType();
            // The mask is the numeric value of the enum member. A combined flags value with no
            // name of its own makes Enum.GetName return null, so Enum.Parse throws.
            Mask = Convert.ToUInt32(Enum.Parse(type, Enum.GetName(type, bmp)));
        }

        public System.Enum Bmp { get; }

        public uint Mask { get; }

        protected override bool FilterImpl(APhyAppEventRecord value)
        {
            // Matches when any bit of the mask is set in the notification bitmap, not only when
            // all of them are.
            return value.Notification != null && (value.Notification.Bitmap & Mask) != 0;
        }
    }

    public class BlockIdFilter : APhyEventFilter
    {
        public BlockIdFilter(Privito.Communication.APhy.BLOCK_ID_Enum blockId) 
            : this(blockId, System.Linq.Enumerable.Empty<APhyEventFilter>())
        {
        }

        public BlockIdFilter(Privito.Communication.APhy.BLOCK_ID_Enum blockId, IEnumerable<APhyEventFilter> filters) 
            : base(filters)
        {
            BlockId = blockId;
        }

        public Privito.Communication.APhy.BLOCK_ID_Enum BlockId { get; }

        protected override bool FilterImpl(APhyAppEventRecord value)
        {
            // The Aggregate seed is true only when there are no children, and after that it ORs
            // each child's result. With children [A, B], the record passes when the block id is
            // equal and A or B matches, and once one child matches, the later ones are not
            // evaluated.
            return value.Notification != null && this.BlockId == value.Notification.BlockId &&
                                     this.Filters.Aggregate(this.Filters.Count() == 0, (x, f) => (x || f.Match(value)));
        }
    }

    public class EventIdFilter : APhyEventFilter
    {
        public EventIdFilter(Privito.Communication.APhy.Va70xxEventEnum eventId)
            : this(eventId, System.Linq.Enumerable.Empty<APhyEventFilter>())
        {
        }

        public EventIdFilter(Privito.Communication.APhy.Va70xxEventEnum eventId, IEnumerable<APhyEventFilter> filters)
            : base(filters)
        {
            EventId = eventId;
        }

        public Privito.Communication.APhy.Va70xxEventEnum EventId { get; }

        protected override bool FilterImpl(APhyAppEventRecord value)
        {
            return this.EventId == value.EventId &&
                   this.Filters.Aggregate(this.Filters.Count() == 0, (x, f) => (x || f.Match(value)));
        }
    }
}
