/*
 * Converts DTS nodes and properties into their XDtsi counterparts.
 */
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public interface IDtsVisitor
    {
        XDtsiNode Visit(DtsNode node);
        XDtsiProperty Visit(DtsProperty prop);
    }
}
