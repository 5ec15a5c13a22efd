/*
 * Double-dispatch helpers: Accept on a node or property hands it to the visitor's matching Visit
 * overload and returns the result.
 */
using Privito.Common;
using Privito.DeviceTree.Dts;

namespace ValUE.Business
{
    public static class DtsExtensions
    {
        public static XDtsiNode Accept(this DtsNode node, IDtsVisitor visitor)
        {
            return visitor.Visit(node);
        }

        public static XDtsiProperty Accept(this DtsProperty prop, IDtsVisitor visitor)
        {
            return visitor.Visit(prop);
        }
    }
}
