/*
 * Binds the EDID leaf base type to the DanDefaultEdid address; parsing is inherited.
 */
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Leaves;
namespace ValUE.Business.Hif
{
    public class DanDefaultEdidLeaf : EdidBase
    {
        public DanDefaultEdidLeaf()
            : base(LeafAddresses.DanDefaultEdid)
        { }
    }
}
