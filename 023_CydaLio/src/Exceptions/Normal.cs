/*
 * Defines exceptions whose message is shown on its own. The base Normal overrides ToString to
 * return only the message, so printing one shows no type name or stack trace. Each subclass builds
 * its message from its arguments with FormatWith.
 */
using System;
using System.Collections.Generic;
using Privito.Common;

namespace CydaLio.Exceptions
{
    public class Normal : Exception
    {
        /// <summary>
        /// Protected, so only subclasses can be created, and each one supplies its own wording.
        /// </summary>
        protected Normal(string msg)
            : base(msg)
        {
        }

        public override string ToString()
        {
            return Message;
        }
    }

    public class CommandNotImplemented : Normal
    {
        public CommandNotImplemented(CommandId id)
            : base("Command {0} is not implemented".FormatWith(id))
        {
        }
    }

    public class CommandIsUnknown : Normal
    {
        /// <summary>
        /// Lists the known ids joined by commas, and names the running executable through the
        /// AppDomain friendly name.
        /// </summary>
        public CommandIsUnknown(IEnumerable<CommandId> knownCommands)
            : base(
                "Command not found in the arguments.\r\nKnown commands are: {0}.\r\nRun '{1}' without arguments for help"
                    .FormatWith(string.Join(", ", knownCommands), AppDomain.CurrentDomain.FriendlyName))
        {
        }
    }

    public class InvalidParametersCount : Normal
    {
        public InvalidParametersCount(IEnumerable<int> expected, int actual)
            : base(
                "Invalid arguments count. Expected one of the following: [{0}].  Given {1} arguments.".FormatWith(
                    string.Join(", ", expected),
                    actual))
        {
        }
    }

    public class InvalidNicIndex : Normal
    {
        /// <summary>
        /// The valid range starts at 1, so indexes are one-based; for example, 0 with 3 adapters
        /// reports [1..3].
        /// </summary>
        public InvalidNicIndex(int actual, int adaptersCount)
            : base("NicIndex {0} is out of range [{1}..{2}]".FormatWith(actual, 1, adaptersCount))
        {
        }
    }

    public class MissingRequiredParameter : Normal
    {
        public MissingRequiredParameter(ParameterId key): base("Required parameter '{0}' is not set".FormatWith(key))
        {
        }
    }

    public class InvalidParameterFormat : Normal
    {
        public InvalidParameterFormat(string msg) : base(msg)
        {
        }
    }

    public class NoSuitableDeviceFound : Normal
    {
        public NoSuitableDeviceFound(string msg) : base(msg)
        {
        }
    }
}
