/*
 * Encodes an entity id as the bytes of its uint value, reversed, with leading zero bytes removed.
 */
using System;
using System.Linq;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class EntityIdLeaf : Leaf
    {
        public EntityIdLeaf(HdcdEntityId id)
            : base(LeafAddresses.EntityId)
        {
            // On a little-endian host, 0x00000102 gives 02 01 00 00, which reverses to 00 00 01 02
            // and becomes 01 02. An id of 0 gives empty Data.
            Data = BitConverter.GetBytes((uint)id).Reverse().SkipWhile(x => x == 0).ToArray();
        }
    }
}
