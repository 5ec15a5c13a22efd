/*
 * Builds a HIF transaction one leaf at a time and later hands each response back to the leaf that
 * asked for it. Each Get, GetP or Set call appends one request exchange and the matching leaf in
 * the same order, so exchange i pairs with Leaves[i]. Once responses are present, MatchLeaves
 * copies each response's leaf data into its leaf.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication.Hif;

namespace Privito.Discovering.Hif
{
    public class LeafTransaction
    {
        public HifTransaction HifTransaction { get; } = new HifTransaction(Array.Empty<HifPacket>());

        protected List<Leaf> Leaves { get; } = new List<Leaf>();

        public IFirmware Firmware { get; set; }

        /// <summary>
        /// The pairing is by index, so it holds only while exchanges and leaves were added
        /// together. A count mismatch throws rather than assigning part of the data, and Set leaves
        /// also get their response data written back.
        /// </summary>
        public void MatchLeaves()
        {
            if (Leaves.Count != HifTransaction.Exchanges.Count)
                throw new Exception("Failed to Match Leaves Data");

            for (int index = 0; index < Leaves.Count; index++)
                Leaves[index].Data = HifTransaction.Exchanges[index].Response.LeafData;
        }

        /// <summary>
        /// The action runs before the request is built because the packet takes the leaf's address
        /// and size at that moment, so any configuration has to happen inside the action.
        /// </summary>
        public LeafTransaction Get<TLeaf>(Action<TLeaf> action = null) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf();

            action?.Invoke(leaf);

            return Get(leaf);
        }

        public LeafTransaction Get(Leaf leaf)
        {
            HifTransaction.AddExchange(HifPacket.CreateGetRequest((uint)leaf.Address, leaf.Size));

            Leaves.Add(leaf);

            return this;
        }

        public LeafTransaction GetP<TLeaf>(Action<TLeaf> action = null) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf();

            action?.Invoke(leaf);

            return GetP(leaf);
        }

        public LeafTransaction GetP(Leaf leaf)
        {
            HifTransaction.AddExchange(HifPacket.CreateGetPRequest((uint)leaf.Address, leaf.Size, leaf.Parameter));

            Leaves.Add(leaf);

            return this;
        }

        public LeafTransaction Set<TLeaf>(Action<TLeaf> action = null) where TLeaf : Leaf, new()
        {
            var leaf = new TLeaf();

            action?.Invoke(leaf);

            return Set(leaf);
        }

        public LeafTransaction Set(Leaf leaf)
        {

            HifTransaction.AddExchange(HifPacket.CreateSetRequest((uint)leaf.Address, leaf.Data));
            
            Leaves.Add(leaf);

            return this;
        }
    }
}
