/*
 * Reads monitoring values from a chip through a Hif1Api built on the chip's active transport. The
 * read methods catch device errors, log them through the base class and return null or a default
 * instead of throwing. The generic Read and ReadIf overloads all end in one method that runs a
 * Hif1 command and passes the result to a converter the caller supplies.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.Hif1;
using Privito.Discovering;
using Privito.Discovering.Hif1;

namespace ValUE.Business.Monitoring
{
    public class Hif1DataMonitorProvider : DataMonitorProvider
    {
        public Chip Chip { get; }

        public Hif1Api Api { get; }

        public Hif1DataMonitorProvider(Chip chip)
        {
            Chip = chip;
            Api = new Hif1Api(chip.ActiveTransport);
        }

        public double? ReadTmds()
        {
            // Uses the default OperationMode value.
            return ReadTmds(default(OperationMode));
        }

        public double? ReadTmds(OperationMode mode)
        {
            try
            {
                var side = Chip.Side;
                // On Va2256 the side is the reverse of the HDBT partner's side; on other families
                // the chip's own side is used.
                if (Chip.Family == ChipFamily.Va2256)
                    side = Chip.HdbtPartner.Side.Opposite(); 
                return Api.GetTmdsSpeed(Chip, side, mode);
            }
            catch (Exception ex)
            {
                LogFailed("Failed to read TMDS.", Chip, ex);
                return null;
            }
        }

        public OperationMode ReadOperationMode()
        {
            try
            {
                // The mode is read from the network's local chip, not from Chip.
                var chip = Chip.Unit.Network.GetLocalChip();
                return Api.GetOperationMode(chip);
            }
            catch (Exception ex)
            {
                LogGetDataFailed(Chip, ex);
                return default;
            }
        }

        public TResult ReadIf<TResult, TCommand>(bool condition, Func<TCommand, TResult> converter)
            where TCommand : Hif1Command, new()
        {
            return ReadIf(condition, converter, default);
        }

        public TResult ReadIf<TResult, TCommand>(bool condition, Func<TCommand, TResult> converter, TResult @default)
            where TCommand : Hif1Command, new()
        {
            // When the condition is false, no command is sent and the default comes back.
            if (!condition)
                return @default;
            return Read(converter, @default);
        }

        public TResult Read<TResult, TCommand>(Func<TCommand, TResult> converter)
            where TCommand : Hif1Command, new()
        {
            return Read(Chip, converter, default);
        }

        public TResult Read<TResult, TCommand>(Func<TCommand, TResult> converter, TResult @default)
            where TCommand : Hif1Command, new()
        {
            return Read(Chip, converter, @default);
        }

        public TResult Read<TResult, TCommand>(IChip chip, Func<TCommand, TResult> converter)
            where TCommand : Hif1Command, new()
        {
            return Read(chip, converter, default);
        }

        public TResult Read<TResult, TCommand>(IChip chip, Func<TCommand, TResult> converter, TResult @default)
            where TCommand : Hif1Command, new()
        {
            // Only the command call is inside try, so converter exceptions reach the caller; a
            // failed or null command returns @default without calling the converter.
            TCommand command = default;

            try
            {
                command = Api.RunCommand<TCommand>(chip, false);
            }
            catch (Exception ex)
            {
                LogGetDataFailed(Chip, ex);
            }

            if (command == null)
                return @default;

            return converter(command);
        }
    }
}
