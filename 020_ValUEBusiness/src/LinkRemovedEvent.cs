/*
 * Message carrying the Link that was removed, exposed through a read-only property.
 */
using Tools.Common;

namespace ValUE.Business
{
    public class LinkRemovedEvent
    {
        private Link _link;
        public LinkRemovedEvent(Link link)
        {
            _link = link;
        }
        public Link Link
        {
            get { return _link; }
        }
    }
}
