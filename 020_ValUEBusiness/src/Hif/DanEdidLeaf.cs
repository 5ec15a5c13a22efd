/*
 * Binds the EDID leaf base type to the Edid leaf address.
 */
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Leaves;
namespace ValUE.Business.Hif
{
    public class DanEdidLeaf : EdidBase
    {
        public DanEdidLeaf()
            : base(LeafAddresses.Edid)
        { }
    }
}
