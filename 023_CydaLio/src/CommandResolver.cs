/*
 * Turns a positional argument list into FeatureParameters. It finds which known command name
 * appears among the tokens, chooses the argument layout declared on that command whose shape fits,
 * and pairs each token with a ParameterId by position. DbgWrite and DbgRead instead take a
 * minimum-length layout and also pack every token from index 2 onward into a single
 * VariableArguments string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydaLio.Exceptions;

namespace CydaLio
{
    public static class CommandResolver
    {
        /// <summary>
        /// Swallows any failure, including unknown commands and wrong counts, and returns false
        /// with parameters left null.
        /// </summary>
        public static bool TryParseParameters(string[] args, out FeatureParameters parameters)
        {
            parameters = null;
            try
            {
                parameters = ParseParameters(args);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static FeatureParameters ParseParameters(string[] args)
        {
            // Commands are tried in CommandIds order, not token order, so if two command names
            // appear, the one earlier in the enum wins.
            foreach (var command in CommandIds.GetAll())
            {
                // The command's index equals the number of tokens before its first
                // case-insensitive match. If no token matches, the index equals args.Length.
                int commandIndex = args.TakeWhile(arg => !string.Equals(arg, command.ToString(), StringComparison.OrdinalIgnoreCase)).Count();
                if (commandIndex != args.Length)
                {
                    return CreateFeatureParameters(command, args.ToList(), commandIndex);
                }
            }
            throw new CommandIsUnknown(CommandIds.GetAll());
        }

        private static FeatureParameters CreateFeatureParameters(CommandId command, List<string> args, int commandIndex)
        {
            var parameters = new FeatureParameters(command);

            var variants = command.GetArgumentsVariants();

            IEnumerable<ParameterId> ids = null;

            // For these two commands, the first declared variant's length is a minimum, not an
            // exact count. Only that many tokens are mapped by position.
            if (command == CommandId.DbgWrite || command == CommandId.DbgRead)
            {
                var argsCount = variants.First().Count;
                if (args.Count >= argsCount)
                {
                    ids = variants.First();
                    if (command == CommandId.DbgWrite)
                    {
                        string strVariableArguments = string.Empty;
                        for (int i = 2; i < args.Count(); i += 2)
                        {
                            // Tokens from index 2 are taken in pairs as "name:value|". For
                            // example, tokens p and q after the first two give "p:q|".
                            strVariableArguments += args[i] + ":" + args[i + 1] + "|";
                        }
                        parameters.AddParameter(ParameterId.VariableArguments, strVariableArguments);
                    }
                    else
                    {
                        string strVariableArguments = string.Empty;
                        for (int i = 2; i < args.Count(); ++i)
                        {
                            // Each token from index 2 becomes "token|". For example, {a, b, p, q}
                            // gives "p|q|".
                            strVariableArguments += args[i] + "|";
                        }
                        parameters.AddParameter(ParameterId.VariableArguments, strVariableArguments);
                    }
                }
                else
                {
                    throw new InvalidParametersCount(new List<int> { argsCount }, args.Count);
                }
            }
            else
            {
                ids = FindByCount(variants, commandIndex, args.Count - 1 - commandIndex);
            }

            // Zips tokens with ids and stops at the shorter sequence. In the chosen variant, the
            // Command id sits at the command token's index, so the two line up.
            var argsEnumerator = args.GetEnumerator();
            var idsEnumerator = ids.GetEnumerator();
            while (argsEnumerator.MoveNext() && idsEnumerator.MoveNext())
            {
                parameters.AddParameter(idsEnumerator.Current, argsEnumerator.Current);
            }
            return parameters;
        }

        /// <summary>
        /// Matches a variant only when Command has exactly as many ids before it and after it as
        /// there are tokens on each side. For example, [Port, Command, Address] fits {"COM3",
        /// "cmd", "0x10"}, with 1 before and 1 after.
        /// </summary>
        private static IEnumerable<ParameterId> FindByCount(IEnumerable<List<ParameterId>> variants, int beforeCommandArgsCount, int afterCommandArgsCount)
        {
            foreach (List<ParameterId> item in variants)
            {
                int commandIndex = item.IndexOf(ParameterId.Command);
                int actualAfterCommandArgsCount = item.Count - 1 - commandIndex;
                if (beforeCommandArgsCount == commandIndex && afterCommandArgsCount == actualAfterCommandArgsCount)
                {
                    return item;
                }
            }
            // The error reports each variant's length and the total token count that was given.
            throw new InvalidParametersCount(variants.Select(item => item.Count), beforeCommandArgsCount + afterCommandArgsCount + 1);
        }
    }
}
