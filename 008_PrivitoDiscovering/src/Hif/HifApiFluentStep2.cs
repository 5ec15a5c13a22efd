/*
 * Binds a target chip to the leaf and command chosen in the first fluent step, then runs that
 * command through the API. Api, Command and Leaf are not stored here; they are read from LeafStep.
 * Both Execute overloads perform the same dispatch and differ only in whether they return the leaf
 * itself or a value converted from it.
 */
using Privito.Communication.Hif;
using System;

namespace Privito.Discovering.Hif
{
    public class HifApiFluentStep2<TLeaf> where TLeaf : Leaf
    {
        public HifApiFluentStep1<TLeaf> LeafStep { get; }
        public IChip Target { get; }

        /// <summary>
        /// These forward to LeafStep on every read, so they always reflect that step's current
        /// values.
        /// </summary>
        public HifApi Api => LeafStep.Api;
        public HifCommandType Command => LeafStep.Command;
        public TLeaf Leaf => LeafStep.Leaf;

        public HifApiFluentStep2(HifApiFluentStep1<TLeaf> leafStep, IChip target)
        {
            LeafStep = leafStep;
            Target = target;
        }

        // return leaf
        public TLeaf Execute(bool retry = false)
        {
            ExecuteInternal(retry);
            return Leaf;
        }
        // convert leaf
        public TResult Execute<TResult>(Func<TLeaf, TResult> converter, bool retry = false)
        {
            ExecuteInternal(retry);
            // The converter runs only after the API call has returned, so it sees whatever state
            // that call left in the leaf.
            return converter(Leaf);
        }

        private void ExecuteInternal(bool retry = false)
        {
            // Only Get, GetP and Set are dispatched; any other command throws before the API is
            // called.
            if (Command == HifCommandType.Get)
            {
                Api.Get(Target, Leaf, retry);
            }
            else if (Command == HifCommandType.GetP)
            {
                Api.GetP(Target, Leaf, retry);
            }
            else if (Command == HifCommandType.Set)
            {
                Api.Set(Target, Leaf, retry);
            }
            else
            {
                throw new ArgumentException($"Invalid command type: {Command}");
            }
        }
    }
}
