/*
 * Loads command definitions from an XML file into a lookup keyed by command code. The constructor
 * reads and parses the file and runs Load. Any exception is stored in LoadError instead of being
 * thrown, and IsValid reports whether loading finished without one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Privito.Commands
{
    public class CommandDatabase
    {
        public IEnumerable<CommandDefinition> Commands { get { return _commands.Values; } }
        public Exception LoadError { get; }
        public bool IsValid { get { return LoadError == null; } }

        private Dictionary<ushort, CommandDefinition> _commands = new Dictionary<ushort, CommandDefinition>();

        private XDocument _xml;

        public CommandDatabase(string path)
        {
            try
            {
                var xml = File.ReadAllText(path);
                _xml = XDocument.Parse(xml);
                Load();
            }
            catch (Exception e)
            {
                // Commands added before the failure remain in the dictionary, so Commands and
                // FindCommand may see a partial set unless IsValid is checked.
                LoadError = e;
            }
        }

        public CommandDefinition FindCommand(ushort id)
        {
            CommandDefinition def;
            if (!_commands.TryGetValue(id, out def))
                return null;
            return def;
        }

        private void Load()
        {
            foreach (var xml in _xml.Root.Elements("Command"))
            {
                var def = new CommandDefinition();
                def.Deserialize(xml);
                // Dictionary.Add throws on a repeated code, which stops Load and ends up in
                // LoadError.
                _commands.Add(def.Code, def);
            }
        }
    }
}
