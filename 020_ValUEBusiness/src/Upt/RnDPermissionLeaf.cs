/*
 * Fixed octet leaf at the RnD permission address, carrying a five-byte service command with no
 * default value; it needs no definition from the caller.
 */
using System;
using Privito.Leaves;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Common.Converters;
using Privito.Discovering;

namespace ValUE.Business.Upt
{
    /// <summary>
    /// Adding/Removing RnD UPT Developers/Supervisors command
    /// </summary>
    public class RnDPermissionLeaf : OctetLeaf
    {
        public RnDPermissionLeaf() : base(new LeafDefinition(new LeafData
        {
            Type = Privito.Leaves.LeafType.Octet,
            Address = (LeafAddress)Privito.Discovering.Hif.LeafAddresses.RnDPermission,
            Size = 5,
            DefValue = null,
            Role = LeafRole.Service,
        }))
        {

        }
    }
}
