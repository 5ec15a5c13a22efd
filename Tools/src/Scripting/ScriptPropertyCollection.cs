using System.Collections.Generic;

namespace Tools.Scripting
{
    /// <summary>
    /// Named objects handed to a script: each goes to the script's field or property of that name.
    /// </summary>
    public class ScriptPropertyCollection : Dictionary<string, object>
    {
        public const string HostName = "Host";
        public const string PortName = "Port";
        public const string ChipName = "Chip";
        public const string FormName = "Form";

        public void AddHost(object host) => this[HostName] = host;

        public void AddPort(object port) => this[PortName] = port;

        public void AddChip(object chip) => this[ChipName] = chip;
    }
}
