/*
 * An ordered list of HIF1 commands sent as one exchange in insertion order, with Data holding the
 * raw combined reply after a run. Commands returns a copy, so only AddCommand changes the list; a
 * null params array throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Discovering.Hif1
{
    public class Hif1Transaction
    {
        public byte[] Data { get; set; }
        
        List<Hif1Command> _commands = new List<Hif1Command>();

        public Hif1Transaction(params Hif1Command[] commands)
        {
            if (commands == null)
                throw new ArgumentNullException(nameof(commands));

            _commands.AddRange(commands);
        }

        public IEnumerable<Hif1Command> Commands
        {
            get
            {
                return _commands.ToArray();
            }
        }

        public void AddCommand(Hif1Command command)
        {
            _commands.Add(command);
        }
    }
}
