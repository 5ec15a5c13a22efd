/*
 * Adds lookups to IRegDatabase that throw InvalidOperationException when FindReg returns null, so
 * callers get a register or an exception.
 */
using System;

namespace Privito.Regs
{
    public static class IRegDatabaseExtensions
    {
        public static RegDefinition GetReg(this IRegDatabase database, RegUri uri)
        {
            RegDefinition regDef = database.FindReg(uri);
            if (regDef == null)
                throw new InvalidOperationException($"Could not find register by path \"{uri}\".");
            return regDef;
        }

        /// <summary>
        /// Passes ignoreCase through to FindReg; the error message shows only the path.
        /// </summary>
        public static RegDefinition GetReg(this IRegDatabase database, RegUri uri, Boolean ignoreCase)
        {
            RegDefinition regDef = database.FindReg(uri, ignoreCase);
            if (regDef == null)
                throw new InvalidOperationException($"Could not find register by path \"{uri}\".");
            return regDef;
        }
    }
}
