/*
 * Enumerates every CommandId value, sorted by underlying value as Enum.GetValues returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CydaLio
{
    public static class CommandIds
    {
        public static IEnumerable<CommandId> GetAll()
        {
            return Enum.GetValues(typeof(CommandId)).Cast<CommandId>();
        }
    }
}
