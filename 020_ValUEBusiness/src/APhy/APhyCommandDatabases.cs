/*
 * Exposes one command database shared by the whole process, built from APhyDatabase.xml in the
 * local settings directory on first access and reused after that.
 */
using System;
using System.IO;
using Privito.Commands;
using ValUE.Common.Settings;

namespace ValUE.Business.APhy
{
    public class APhyCommandDatabases
    {
        private static Lazy<CommandDatabase> _public = new Lazy<CommandDatabase>(() => new CommandDatabase(Path.Combine(ValUESettings.LocalDirectory, "APhyDatabase.xml")));

        public static CommandDatabase Public => _public.Value;
    }
}
