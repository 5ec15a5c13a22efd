/*
 * First stage of a fluent APhy app call: it holds the API, the command and an optional init
 * callback. Each On or OnFuSa overload picks a target and returns an APhyApiFluentStep2 that reads
 * these values back from this step. The OnFuSa overloads only derive a FuSa address and pass it to
 * an On overload.
 */
using System;
using Privito.Communication.APhyApp;

namespace Privito.Discovering.APhyApp
{
    public class APhyApiFluentStep1<TCommand> where TCommand : APhyAppCommand
    {
        public APhyAppApi Api { get; }
        public TCommand Command { get; }
        /// <summary>
        /// Optional callback run on the command just before it is sent; it is null when the
        /// two-argument constructor is used.
        /// </summary>
        public Action<TCommand> Init { get; }

        public APhyApiFluentStep1(APhyAppApi api, TCommand command) : this(api, command, null)
        {
        }

        public APhyApiFluentStep1(APhyAppApi api, TCommand command, Action<TCommand> init)
        {
            Api = api;
            Command = command;
            Init = init;
        }

        /// <summary>
        /// Keeping the chip, not just its address, lets step two set the command's App and use the
        /// chip-based RunCommand.
        /// </summary>
        public APhyApiFluentStep2<TCommand> On(IChip target)
        {
            return new APhyApiFluentStep2<TCommand>(this, target);
        }

        public APhyApiFluentStep2<TCommand> OnFuSa()
        {
            return On(APhyNetworkAddress.FuSa);
        }

        public APhyApiFluentStep2<TCommand> OnFuSa(APhyNetworkAddress target)
        {
            return On(target.ToFuSaAddress());
        }

        public APhyApiFluentStep2<TCommand> OnFuSa(IChip target)
        {
            return On(target.GetFuSaAddress());
        }

        public APhyApiFluentStep2<TCommand> On(NetworkAddress target)
        {
            return new APhyApiFluentStep2<TCommand>(this, target);
        }
    }
}
