/*
 * Reports link presence from the first data byte, where any nonzero value means a link is up.
 */
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class LinkLeaf : Leaf
    {
        public LinkLeaf()
            : base(LeafAddresses.Link, 1)
        {
        }

        public bool HasLink
        {
            get
            {
                CheckIsValid();
                return Data[0] > 0;
            }
        }
    }
}
