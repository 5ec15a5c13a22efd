using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;

namespace Privito.Regs
{
    /// <summary>
    /// Register database read from a register INI file (see RegInifileParserV3).
    /// </summary>
    public class RegIniDatabase : IRegDatabase
    {
        public RegIniDatabase(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        public string Path { get; }
        public string Name { get; }
        public RegDefinitionCollection Regs { get; } = new RegDefinitionCollection();
        public IDictionary<string, RegSpace> Spaces { get; } = new Dictionary<string, RegSpace>();
        public RegDbIssueCollection Issues { get; } = new RegDbIssueCollection();

        /// <summary>
        /// Parses INI text; throws FormatException when the text does not follow the format.
        /// </summary>
        public static RegIniDatabase Parse(string name, string text)
        {
            if (!RegInifileParserV3.TryParse(name, text, out var db, out var error))
                throw new FormatException($"Register database \"{name}\" could not be parsed at {error.Position}: {error.Message}");
            return db;
        }

        public RegDefinition FindReg(RegUri uri) => FindReg(uri, false);

        public RegDefinition FindReg(RegUri uri, bool ignoreCase) => Regs.GetRegisterByName(uri.Register, ignoreCase);

        /// <summary>
        /// Gives the registers the info file names their descriptions; other registers keep
        /// theirs.
        /// </summary>
        public void AttachInfoXml(RegInfoXml info)
        {
            foreach (var reg in Regs)
            {
                if (info.Descriptions.TryGetValue(reg.Name, out var description))
                    reg.Description = description;
            }
        }
    }

    /// <summary>
    /// Register descriptions kept beside a register INI file: Reg elements, each with the register
    /// name and the description as its text, e.g. &lt;Regs&gt;&lt;Reg name="CTRL"&gt;Control&lt;/Reg&gt;&lt;/Regs&gt;.
    /// </summary>
    public class RegInfoXml
    {
        public IDictionary<string, string> Descriptions { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static RegInfoXml Load(string path)
        {
            var info = new RegInfoXml();
            foreach (var reg in System.Xml.Linq.XDocument.Load(path).Descendants("Reg"))
                info.Descriptions[(string)reg.Attribute("name")] = reg.Value.Trim();
            return info;
        }
    }

    /// <summary>
    /// Registers by name and by address; names and addresses are unique.
    /// </summary>
    public class RegDefinitionCollection : IEnumerable<RegDefinition>
    {
        private readonly List<RegDefinition> _regs = new List<RegDefinition>();
        private readonly Dictionary<string, RegDefinition> _byName = new Dictionary<string, RegDefinition>();
        private readonly Dictionary<uint, RegDefinition> _byAddress = new Dictionary<uint, RegDefinition>();

        public RegDefinition this[RegAddress address] => _byAddress[address];

        public bool Contains(string name) => _byName.ContainsKey(name);

        public bool Contains(RegAddress address) => _byAddress.ContainsKey(address);

        /// <summary>
        /// Returns null when no register has that name.
        /// </summary>
        public RegDefinition GetRegisterByName(string name, bool ignoreCase)
        {
            if (_byName.TryGetValue(name, out var reg) || !ignoreCase)
                return reg;
            return _regs.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public RegDefinition Add(string name, RegAddress address, uint defaultValue, RegAccess access, string description = null)
        {
            var reg = new RegDefinition(null, name, address) { DefaultValue = defaultValue, Access = access, Description = description };
            _byName.Add(name, reg);
            _byAddress.Add(address, reg);
            _regs.Add(reg);
            return reg;
        }

        public RegFieldDefinition AddField(RegDefinition reg, string name, byte offset, byte length, EnumDefinition predefValues, string comment = null)
        {
            return reg.Fields.Add(new RegFieldDefinition(name, offset, length, predefValues, comment));
        }

        public IEnumerator<RegDefinition> GetEnumerator() => _regs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// An address space: the top RangeSizeInBits bits of its registers' addresses equal those of
    /// BaseAddress.
    /// </summary>
    public class RegSpace
    {
        public RegSpace(string name, uint baseAddress, byte rangeSizeInBits)
        {
            Name = name;
            BaseAddress = baseAddress;
            RangeSizeInBits = rangeSizeInBits;
        }

        public string Name { get; }
        public uint BaseAddress { get; }
        public byte RangeSizeInBits { get; }
    }

    public enum RegDbIssueSeverity
    {
        Info,
        Warning,
        Error,
    }

    public class RegDbIssue
    {
        public RegDbIssue(RegDbIssueSeverity severity, string message, string[] regs)
        {
            Severity = severity;
            Message = message;
            Regs = regs ?? new string[0];
        }

        public RegDbIssueSeverity Severity { get; }
        public string Message { get; }
        /// <summary>
        /// Names of the registers the issue concerns.
        /// </summary>
        public string[] Regs { get; }

        public override string ToString() => $"{Severity}: {Message}";
    }

    /// <summary>
    /// Problems found while building a database (duplicates, bit gaps and overlaps).
    /// </summary>
    public class RegDbIssueCollection : IEnumerable<RegDbIssue>
    {
        private readonly List<RegDbIssue> _issues = new List<RegDbIssue>();

        public void AddError(string message, string[] regs) => _issues.Add(new RegDbIssue(RegDbIssueSeverity.Error, message, regs));
        public void AddWarning(string message, string[] regs) => _issues.Add(new RegDbIssue(RegDbIssueSeverity.Warning, message, regs));
        public void AddInfo(string message, string[] regs) => _issues.Add(new RegDbIssue(RegDbIssueSeverity.Info, message, regs));

        public IEnumerator<RegDbIssue> GetEnumerator() => _issues.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
