/*
 * Carries the Link that was added; it is set once at construction and is read-only afterwards.
 */
namespace ValUE.Business
{
    public class LinkAddedEvent
    {
        private Link _link;

        public LinkAddedEvent(Link link)
        {
            _link = link;
        }

        public Link Link => _link;
    }
}
