/*
 * Reads a register-definition INI text line by line and builds a RegIniDatabase of registers,
 * their bit fields and named field values. Parse runs a state machine over SearchState. A register
 * header comment starts a register, and the next line gives its address, default value and access.
 * The lines after that define fields, and each field may be followed by one >>DESC line of value
 * names. The helpers return the next state, and some of those states make Parse re-read the same
 * line; _actionState records the last register or field step so a pending entry can be flushed at
 * end of input. Registers collect in a private RegisterDatabase and are then copied into the
 * result, skipping clashing names or addresses, while any failure yields an empty RegIniDatabase
 * carrying only the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Privito.Common;

namespace Privito.Regs
{
    /// <summary>
    /// The obsolete attribute has its error flag set, so code that references this type elsewhere
    /// fails to compile.
    /// </summary>
    [Obsolete("Use `RegInifileParserV3`", true)]
    internal class RegInifileParserV2
    {
        /// <summary>
        /// Opens the file as a StreamReader, parses it with the path recorded in the result, and
        /// disposes the reader when Parse returns or throws.
        /// </summary>
        public RegIniDatabase Load(string path)
        {
            using (StreamReader fs = new StreamReader(path))
            {
                return Parse(fs, path);
            }
        }

        /// <summary>
        /// The path is only handed to the resulting RegIniDatabase; the reader is consumed to its
        /// end unless a Fail state stops the loop early.
        /// </summary>
        public RegIniDatabase Parse(StreamReader stream, string path)
        {
            // Holds what the next line is expected to be; every transition comes from the switch
            // below or from the helpers' return values.
            SearchState searchState = SearchState.Start;
            RegisterDatabase database = new RegisterDatabase();
            // The register and field under construction are handed to the database only when a
            // later line shows them complete, or by the flush after the loop.
            Register register = null;
            Field field = null;
            // While stop stays true after a case, the same line is dispatched again under the new
            // state; a case sets it false to move to the next line.
            bool stop = true;
            string line = "";
            while (!stream.EndOfStream)
            {
                line = stream.ReadLine();
                if (ShouldProcessLine(line))
                {
                    // A Fail left by the previous processed line aborts here with the stream
                    // unfinished, which the check after the loop turns into an empty result.
                    if (searchState == SearchState.Fail)
                        break;
                    stop = true;
                    // We have to support string reinterpretation, so we will wrap the line parsing in while loop
                    while (stop)
                    {
                        switch (searchState)
                        {
                            // initialization state
                            case SearchState.Start:
                                // we have to find end of field definition or reg definition end
                                if (Regex.IsMatch(line, _autodetectPattern))
                                    searchState = SearchState.RegAutodetect;
                                else if (Regex.IsMatch(line, _regNamePattern))
                                    searchState = SearchState.RegName;
                                else
                                    stop = false;
                                break;
                            // A well-formed autodetect line returns to Start, so the following
                            // lines are searched for a register header again.
                            case SearchState.RegAutodetect:
                                searchState = findAutoDetect(line);
                                stop = false;
                                break;
                            // Creates the register from the header; the next processed line must
                            // then carry its properties.
                            case SearchState.RegName:
                                searchState = findRegister(ref register, line);
                                stop = false;
                                break;
                            // Applies the property line to the register just created; success
                            // moves on to fields, anything else fails.
                            case SearchState.RegProp:
                                searchState = fillRegProperties(ref register, line);
                                stop = false;
                                break;
                            case SearchState.RegField:
                                // Comment lines inside a field list are skipped, but a register
                                // header must reach findField so it can close the current
                                // register.
                                if (Regex.IsMatch(line, _generalCommentString) && !Regex.IsMatch(line, _regNamePattern))
                                {
                                    stop = false;
                                    break;
                                }
                                searchState = findField(ref field, line);
                                // findField returns RegName when the line isn't a field; the
                                // current register is then stored and, with stop still true, the
                                // same line is reparsed as the next register's header.
                                if (searchState != SearchState.RegName)
                                    stop = false;
                                else
                                {
                                    database.AddRegister(register);
                                    _actionState = ActionState.RegNodeAdded;
                                    register = null;
                                }
                                break;
                            case SearchState.FieldDesc:
                                // Runs on the line after a field; whether or not that line is a
                                // DESC line, the pending field is attached to the current register
                                // just below.
                                searchState = findFieldDesc(ref field, line);
                                // we assume that the field looking for comment is actually child of last found register
                                field.Register = register;
                                register.Fields.Add(field);
                                field = null;
                                _actionState = ActionState.RegFieldAdded;
                                // if we are already definin another register we have to reinterpetate line
                                if (searchState == SearchState.FieldDesc)
                                {
                                    // FieldDesc returned means the DESC line was consumed, so go
                                    // to the next line; RegField returned leaves stop true so this
                                    // line is retried as a field, comment or header.
                                    searchState = SearchState.RegField;
                                    stop = false;
                                }
                                break;
                            case SearchState.Fail:
                            default:
                                stop = false;
                                break;
                        }
                    }

                }
            }

            // last line check
            if (!stream.EndOfStream || searchState == SearchState.Fail)
            {
                // Reached when the loop broke on Fail or the last processed line set Fail; partly
                // built registers are discarded.
                Privito.Regs.Logging.Logs.Default.Error("Ini file parsing wasn't finished succesfully. Reg Database cannot be created. Last processed line: '" + line + "'");
                return new RegIniDatabase(path);
            }

            // we have to add last definition created
            if (_actionState == ActionState.RegFieldCreated)
            {
                // RegFieldCreated means the input ended right after a field line, so that field
                // was never attached, e.g. a file whose last line is a field with no DESC line.
                if (register != null && field != null)
                {
                    field.Register = register;
                    register.Fields.Add(field);
                    database.AddRegister(register);
                }   
            }
            else if(_actionState == ActionState.RegFieldAdded || (_actionState == ActionState.RegNodeCreated && searchState == SearchState.RegField))
            {
                // RegFieldAdded covers input ending after a field's DESC line or its follow-up
                // line; RegNodeCreated in RegField covers a register whose property line came
                // last, holding only its whole-register field.
                if (register != null)
                {
                    database.AddRegister(register);
                }   
            }

            // The first register to take a name or address keeps it; a later clashing one is
            // dropped together with its fields.
            var regIniDatabase = new RegIniDatabase(path);
            foreach (var reg in database.Registers)
            {
                if (regIniDatabase.Regs.Contains(reg.Name))
                {
                    if (RegsOptions.RegDbCoherenceCheckingLoggingEnabled)
                        Privito.Regs.Logging.Logs.Default.Error(
                            $"Register definition with name '{reg.Name}' already exists. All registers definitions with same name will be skipped.");
                    continue;
                }

                if (regIniDatabase.Regs.Contains((RegAddress)reg.Address))
                {
                    if (RegsOptions.RegDbCoherenceCheckingLoggingEnabled)
                        Privito.Regs.Logging.Logs.Default.Error(
                            $"Register definition with address '{reg.Address:X8}' already exists. All registers definitions with same address will be skipped.");
                    continue;
                }

                // Fields are added under the entry just returned, the '_'-prefixed whole-register
                // field first because it was added to the list first.
                var item = regIniDatabase.Regs.Add(reg.Name, (RegAddress)reg.Address, reg.DefaultVaue, reg.Access);
                foreach (var regField in reg.Fields)
                {
                    regIniDatabase.Regs.AddField(item, regField.Name, regField.Offset, regField.Length, regField.Enums);
                }

            }
            return regIniDatabase;
        }

        #region ini parsing

        /// <summary>
        /// Groups.Count counts the whole match plus the Reg, Mask and Val groups, hence four; the
        /// result is Start so Parse resumes looking for a register header.
        /// </summary>
        private SearchState findAutoDetect(string line)
        {
            SearchState searchState = SearchState.Fail;

            var regName = Regex.Match(line, this._autodetectPattern);

            // we have to find three groups. Register, mask and value
            if (regName.Groups.Count == 4)
            {
                var reg = regName.Groups["Reg"].Value.Trim();
                var mask = regName.Groups["Mask"].Value.Trim();
                var val = regName.Groups["Val"].Value.Trim();
                // ignore autodetect for now
                searchState = SearchState.Start;
            }

            return searchState;
        }

        /// <summary>
        /// Reads a line such as "_CTRL=16 0 0 h1F" whose value part splits into word tokens: token
        /// 0 is the decimal address, token 3 the prefixed default value and an optional token 4 the
        /// access name, so this line gives address 16, default 31 and ReadWrite.
        /// </summary>
        private SearchState fillRegProperties(ref Register register, string line)
        {
            SearchState searchState = SearchState.Fail;

            // Without a register from the header line there is nothing to fill, so the state stays
            // Fail.
            if (register == null)
                return searchState;

            var regPropMatch = Regex.Match(line, _regPropPattern);
            var regProps = regPropMatch.Groups[ "RegProps" ].Value.Trim();

            if (!string.IsNullOrEmpty(regProps))
            {
                var regPropNames = Regex.Matches(regProps, @"\w+")
                        .Cast<Match>()
                        .Select(m => m.Value)
                        .ToArray();

                // An empty value part or any token count other than four or five leaves the state
                // at Fail.
                if (regPropNames.Length != 5 && regPropNames.Length != 4 )
                    return searchState;

                register.Address = Convert.ToUInt32(regPropNames[0].Trim());
                register.DefaultVaue = parseDefaultValue(regPropNames[3].Trim());
                // Enum.Parse is told to ignore case; a four-token line defaults to ReadWrite.
                register.Access = regPropNames.Length == 5 ? (RegAccess)Enum.Parse(typeof(RegAccess), regPropNames[4].Trim(), true) : RegAccess.ReadWrite;

                // add default field, which has same name as register but has full reg range
                Field field = new Field();
                field.Register = register;
                field.Name = "_" + register.Name;
                field.Offset = 0;
                // Offset 0 and length 32 make this field span the whole 32-bit register, and its
                // name is the register name with a leading underscore.
                field.Length = 32;
                register.Fields.Add(field);

                // change state to find fields
                searchState = SearchState.RegField;
            }    

            return searchState;
        }

        /// <summary>
        /// The first character is always dropped: 'b' parses the rest as binary, 'h' as hex and
        /// anything else as decimal, so "b101" gives 5, "h1F" gives 31 and "d42" gives 42, while a
        /// bare "42" gives 2; an empty string makes First throw.
        /// </summary>
        private uint parseDefaultValue(string defValueStr)
        {
            // first char is reg format identifier
            char regFormat = defValueStr.First();
            string defaultValueStr = defValueStr.Substring(1);
            if (regFormat == 'b')
            {
                return Convert.ToUInt32(defaultValueStr, 2);
            }
            if (regFormat == 'h')
            {
                return System.Convert.ToUInt32(defaultValueStr, 16);
            }

            // by defualt is decimal
            return Convert.ToUInt32(defaultValueStr);
        }

        /// <summary>
        /// Takes the name from a header such as "; REGISTER CTRL", giving CTRL, and sets
        /// RegNodeCreated so the end-of-input flush knows a register is open.
        /// </summary>
        private SearchState findRegister(ref Register register, string line)
        {
            SearchState searchState = SearchState.Fail;

            var regName = Regex.Match(line, this._regNamePattern);
            var regNameStr = regName.Groups[ "RegName" ].Value.Trim();

            if (!String.IsNullOrEmpty(regNameStr))
            {
                register = new Register {Name = regNameStr};
                searchState = SearchState.RegProp;
                _actionState = ActionState.RegNodeCreated;
            }

            return searchState;
        }

        /// <summary>
        /// A line of the form Name=props creates a field whose offset is props token 1 and length
        /// token 2, each a decimal byte; "MODE=x 4 2 y z" gives offset 4, length 2 and moves to
        /// FieldDesc.
        /// </summary>
        private SearchState findField(ref Field field, string line)
        {
            SearchState searchState = SearchState.Fail;

            var regName = Regex.Match(line, this._fieldPattern);
            var fieldName = regName.Groups["FieldName"].Value.Trim();
            var fieldProps = regName.Groups["FieldProps"].Value.Trim();

            // Not a field line, so RegName asks Parse to close the current register and treat this
            // line as the next header.
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(fieldProps))
            {
                // we will reinterprete line
                searchState = SearchState.RegName;
            }
            else
            {
                field = new Field();
                _actionState = ActionState.RegFieldCreated;
                field.Name = fieldName;
                var fieldPropNames = Regex.Matches(fieldProps, @"\w+")
                        .Cast<Match>()
                        .Select(m => m.Value)
                        .ToArray();
                // With fewer than five tokens the field exists but the state stays Fail, which
                // ends the parse.
                if (fieldPropNames.Length >= 5)
                {
                    field.Offset = Convert.ToByte(fieldPropNames[1].Trim());
                    field.Length = Convert.ToByte(fieldPropNames[2].Trim());
                    // we have name of register, offset and length
                    searchState = SearchState.FieldDesc;
                }
            }
            return searchState;
        }

        /// <summary>
        /// Parses the text after '=' in a DESC line into the field's named values; "2,h0,OFF,h1,ON"
        /// adds 0 as OFF and 1 as ON, since values go through parseDefaultValue with its format
        /// prefix.
        /// </summary>
        private SearchState findFieldDesc(ref Field field, string line)
        {
            SearchState searchState = SearchState.FieldDesc;

            var regEnumProps = Regex.Match(line, this._descPattern);
            var enumProps = regEnumProps.Groups[ "EnumProps" ].Value.Trim();
            if (!string.IsNullOrEmpty(enumProps))
            {
                var descParts = enumProps.Split(',');
                // parse desc
                if (descParts.Length >= 5)
                {
                    var descCount = Convert.ToInt32(descParts[0]);
                    int descIndex = 1;
                    string defVal = "";
                    for (int i = 0; i < descCount; ++i)
                    {
                        defVal = descParts[descIndex++].Trim();
                        var name = descParts[descIndex++].Trim();
                        // there might by aliases in register names, we will use only first one
                        if (!field.Enums.ContainsName(name))
                            field.Enums.Add(parseDefaultValue(defVal), name);
                    }
                }
            }
            else
            {
                // we will reinterprete line
                searchState = SearchState.RegField;
            }

           
            return searchState;
        }

        /// <summary>
        /// Drops blank lines, the ";'[spaces]" header in any letter case, ";'name 0xaddr value"
        /// space lines and "; Desc_name text" lines before the state machine sees them; other ';'
        /// lines still reach it.
        /// </summary>
        private bool ShouldProcessLine(string line)
        {
            var emptyLine = String.IsNullOrEmpty(line) || String.IsNullOrWhiteSpace(line);
            var reserved = Regex.IsMatch(line, _spacesSectionStartPattern) || Regex.IsMatch(line, this._spaceNamePattern);
            var isComment = Regex.IsMatch(line, _commentString);

            return !(emptyLine || reserved || isComment);
        }

        #endregion

        #region data structure

        /// <summary>
        /// Keyed by register name; AddRegister keeps the first register with a given name and
        /// ignores later ones.
        /// </summary>
        private class RegisterDatabase
        {
            /// <summary>
            /// Gets or sets the name of databse
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Gets the list of parsed registers
            /// </summary>
            public IEnumerable<Register> Registers { get => this._registers.Values; }

            /// <summary>
            /// Adds register definition into database
            /// </summary>
            /// <param name="register">New register definition</param>
            public void AddRegister(Register register)
            {
                if (!this._registers.ContainsKey(register.Name))
                {
                    this._registers.Add(register.Name, register);
                }
            }

            /// <summary>
            /// Gets <see cref="Register"/> defintiion by name.
            /// </summary>
            /// <param name="reg">Name of Register</param>
            /// <returns></returns>
            public Register this[string reg]
            {
                get
                {
                    if (this._registers.ContainsKey(reg))
                        return this._registers[reg];
                    return null;
                }
            }

            private Dictionary<string, Register> _registers = new Dictionary<string, Register>();
        }

        /// <summary>
        /// Intermediate register built during parsing; fillRegProperties puts the whole-register
        /// field first in Fields.
        /// </summary>
        private class Register
        {
            /// <summary>
            /// Gets or sets the name of register.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Gets or sets address of register.
            /// </summary>
            public UInt32 Address { get; set; }
            /// <summary>
            /// Gets or sets default value of register.
            /// </summary>
            public UInt32 DefaultVaue { get; set; }
            /// <summary>
            /// Gets or sets access rights <see cref="RegAccess"/>. <seealso cref="RegAccess"/>.
            /// </summary>
            public RegAccess Access { get; set; }
            /// <summary>
            /// Gets fileds of register.
            /// </summary>
            public List<Field> Fields { get; set; } = new List<Field>();
            /// <summary>
            /// Get or sets INI database.
            /// </summary>
            public RegIniDatabase Database { get; set; }
        }

        /// <summary>
        /// Offset and Length come from Convert.ToByte, so a value over 255 in the input throws.
        /// </summary>
        private class Field
        {
            /// <summary>
            /// Gets reg of register which field is part of.
            /// </summary>
            public Register Register { get; set; }
            /// <summary>
            /// Gets field name.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Gets offet of field in reg.
            /// </summary>
            public byte Offset { get; set; }
            /// <summary>
            /// Gets length of field in reg.
            /// </summary>
            public byte Length { get; set; }
            /// <summary>
            /// Gets or sets enumeration of values to field.
            /// </summary>
            public EnumDefinition Enums { get; set; } = new EnumDefinition();
        }

        #endregion

        /// <summary>
        /// Each value names what Parse expects the next line, or the current line on a retry, to
        /// be.
        /// </summary>
        private enum SearchState
        {
            Start,
            Continue,
            RegName,
            RegProp,
            RegField,
            FieldDesc,
            RegAutodetect,
            Fail
        }

        /// <summary>
        /// Last structural step taken; consulted after the loop to decide whether a register or
        /// field is still waiting to be stored.
        /// </summary>
        private enum ActionState
        {
            RegNodeCreated,
            RegNodeAdded,
            RegFieldCreated,
            RegFieldAdded,
            Fail
        }

        /// <summary>
        /// Matches headers like "; REGISTER CTRL"; letters, digits, '_' and '-' form the name.
        /// </summary>
        private string _regNamePattern =  "^;\\s*REGISTER\\s+(?<RegName>[a-zA-Z0-9_-]+).*$";
        private string _regPropPattern = @"^_(?<RegName>\w.*)={1}(?<RegProps>.*)$";
        /// <summary>
        /// FieldName must start with a letter, and its greedy ".*" puts the split at the last '=';
        /// findField trims the spaces left around it.
        /// </summary>
        private string _fieldPattern =    @"^(?<FieldName>[a-zA-Z][\w]*.*)={1}(?<FieldProps>.*)$";
        /// <summary>
        /// Matches e.g. "&gt;&gt;DESC MODE=2,h0,OFF,h1,ON"; everything after the '=' is EnumProps.
        /// </summary>
        private string _descPattern =     @"^>>DESC\s+[a-zA-Z][\w].*={1}(?<EnumProps>.*)$";
        /// <summary>
        /// Expects ";'&gt;&gt;autodetect_reg=" followed by three whitespace-separated hex operands
        /// with a 0x prefix.
        /// </summary>
        private string _autodetectPattern = @"^;'>>autodetect_reg\s*={1}(?<Reg>0x[0-9aAbBcCdDeEfF]*)\s+(?<Mask>0x[0-9aAbBcCdDeEfF]*)\s+(?<Val>0x[0-9aAbBcCdDeEfF]*)$";
        private string _spacesSectionStartPattern = @"^;'\[(s|S)(p|P)(a|A)(c|C)(e|E)(s|S)\]$";
        private string _spaceNamePattern = @"^;'(?<SpaceGroupName>[0-9_a-zA-Z]*)\s+(?<Addr>0x[0-9aAbBcCdDeEfF]*)\s+(?<Val>[0-9aAbBcCdDeEfF]*)$";
        private string _commentString = @"^; Desc_(?<Name>[0-9a-zA-Z_\]\[:]*)\s+(?<Comment>.*)$";
        /// <summary>
        /// Matches any line starting with ';', letting comment lines between fields be skipped.
        /// </summary>
        private string _generalCommentString = @"^;\s*.*$";
        /// <summary>
        /// Starts at Fail, so the end-of-input flush does nothing until a register or field is
        /// created; being an instance field, Parse does not reset it between calls.
        /// </summary>
        private ActionState _actionState = ActionState.Fail;
    }
}
