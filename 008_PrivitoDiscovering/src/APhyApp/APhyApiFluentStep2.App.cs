/*
 * Second stage of the fluent call: it binds the step-one command to a chip or an address and sends
 * it through APhyAppApi. Every send path first runs InitCommand, so App and the init callback are
 * applied before anything goes out. Execute runs the command and returns the command object
 * itself, optionally passed through a converter. The event variants instead send and then wait up
 * to the timeout for a reply event.
 */
using System;
using Privito.Communication;
using Privito.Communication.APhyApp;

namespace Privito.Discovering.APhyApp
{
    public class APhyApiFluentStep2<TCommand> where TCommand : APhyAppCommand
    {
        public APhyApiFluentStep1<TCommand> Step1 { get; }
        public IChip Chip { get; }
        public NetworkAddress Address { get; }
        public APhyAppApi Api => Step1.Api;
        public TCommand Command => Step1.Command;
        public Action<TCommand> Init => Step1.Init;

        public APhyApiFluentStep2(APhyApiFluentStep1<TCommand> step1, IChip chip)
        {
            Step1 = step1;
            Chip = chip;
            Address = chip.Address;
        }

        /// <summary>
        /// Chip stays null here, so ExecuteInternal takes the address-based RunCommand and
        /// InitCommand sets App to null.
        /// </summary>
        public APhyApiFluentStep2(APhyApiFluentStep1<TCommand> step1, NetworkAddress address)
        {
            Step1 = step1;
            Address = address;
        }

        public TCommand Execute()
        {
            ExecuteInternal();
            return Command;
        }

        public TResult Execute<TResult>(Func<TCommand, TResult> converter)
        {
            ExecuteInternal();
            return converter(Command);
        }

        public TEvent ExecuteAndWaitEvent<TEvent>(int timeout) where TEvent : APhyAppEvent, new()
        {
            InitCommand();
            return Api.RunCommandAndWaitEvent<TEvent>(Address, Command, timeout);
        }

        /// <summary>
        /// On failure, message is set to null and false is returned. On success, message is the
        /// event captured by the filter-based awaiter.
        /// </summary>
        public bool ExecuteAndTryWaitEvent(Func<APhyAppMessage, bool> filter, int timeout, out APhyAppMessage message)
        {
            InitCommand();
            var awaiter = new APhyEventAwaiter(filter);
            var success = Api.RunCommandAndTryWaitEvent(Address, Command, awaiter, timeout);
            message = success ? awaiter.Event : null;
            return success;
        }

        private void ExecuteInternal()
        {
            InitCommand();

            if (Chip != null)
            {
                Api.RunCommand(Chip, Command);
            }
            else
            {
                Api.RunCommand(Address, Command, null);
            }
        }

        private void InitCommand()
        {
            // App is assigned before Init runs, so the callback sees it and can replace it.
            // App-specific commands fail validation if App ends up null.
            Command.App = Chip?.APhyApp;
            Init?.Invoke(Command);
        }
    }
}
