/*
 * Visitor with one method for XDtsi nodes and one for properties.
 */
namespace ValUE.Business
{
    public interface IXDtsiVisitor
    {
        void Visit(XDtsiNode node);
        void Visit(XDtsiProperty prop);
    }
}
