/*
 * Parses register-description INI text into a RegIniDatabase. RegIniTokenizer first turns the text
 * into tokens, and the token-list parsers built from the static properties below combine them into
 * an IniContext of spaces and registers. The grammar is an optional direct section, an optional
 * autodetect token, an optional spaces section, then any number of registers, each followed by its
 * field lines, and it must consume every token. TryParse then copies spaces and registers into the
 * database, keeping the first definition of any repeated space name, register name or register
 * address. While copying, it records issues for those duplicates, bit gaps and overlaps between
 * fields, and field names shared by several registers.
 */
using Superpower;
using Superpower.Model;
using Superpower.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common;
using Privito.Regs.Logging;

namespace Privito.Regs
{
    public class RegInifileParserV3
    {
        /// <summary>
        /// Matches an optional direct-section header followed by a required bank description token;
        /// the parsed value is the constant string "direct".
        /// </summary>
        static TokenListParser<RegIniToken, Object> Direct
        {
            get
            {
                return from header in Token.EqualTo(RegIniToken.DirectSectionHeader)
                           .Optional()
                       from bankDesc in Token.EqualTo(RegIniToken.BankDesc)
                       select (Object)"direct";
            }
        }

        static TokenListParser<RegIniToken, Object> Autodetect
        {
            get
            {
                // A single autodetect token; like Direct, it yields only a marker string.
                return from a in Token.EqualTo(RegIniToken.AutodetectReg)
                       select (Object)"autodetect";
            }
        }

        static TokenListParser<RegIniToken, Space> SpaceDef
        {
            get
            {
                // Each spaces-range token is parsed again with the text parser
                // RegInifileTextParses.SpaceDef, and the resulting string becomes a Space.
                return from s in Token.EqualTo(RegIniToken.SpaceRange).Apply(RegInifileTextParses.SpaceDef)
                       select CreateSpace(s);
            }
        }

        /// <summary>
        /// Expects at least three space-separated parts: a name, a base address in hex without
        /// prefix, and a range size in bits as decimal. Fewer parts throw IndexOutOfRangeException,
        /// and malformed numbers throw from Convert.
        /// </summary>
        static Space CreateSpace(string spaceDef)
        {
            var values = spaceDef.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            uint baseAddr = Convert.ToUInt32(values[1], 16);
            byte rangeSize = Convert.ToByte(values[2]);
            // Keeps the low rangeSize bits of the base and shifts them to the top of the 32-bit
            // word: base 0x12 with size 8 gives 0x12000000, and base 0x1234 with size 16 gives
            // 0x12340000.
            uint alignedBase = ((uint.MaxValue >> (32 - rangeSize)) & baseAddr) << (32 - rangeSize);

            return new Space(values[0], alignedBase, rangeSize);
        }

        static TokenListParser<RegIniToken, Space[]> Spaces
        {
            get
            {
                // A header token followed by zero or more space definitions, so an empty section
                // yields an empty array.
                return from header in Token.EqualTo(RegIniToken.SpacesSectionHeader)
                       from spaces in SpaceDef.Many()
                       select spaces;
            }
        }

        static TokenListParser<RegIniToken, string> RegisterDescComment
        {
            get
            {
                return from i in Token.EqualTo(RegIniToken.RegisterDescComment)
                           .Apply(RegInifileTextParses.RegisterDescComment)
                       select i;
            }
        }

        static TokenListParser<RegIniToken, _Register> RegisterLine
        {
            get
            {
                // A register is a prologue token, an optional description comment that defaults to
                // an empty string, and then the register line itself.
                return from prologue in Token.EqualTo(RegIniToken.RegisterPrologue)
                       from description in RegisterDescComment
                           .OptionalOrDefault("")
                       from regLine in Token.EqualTo(RegIniToken.RegisterLine)
                       select CreateReg(prologue.ToStringValue(), regLine.ToStringValue(), description);
            }
        }

        static _Register CreateReg(string prologue, string regLine, string description)
        {
            // The register name is the second item of the prologue after splitting on spaces and
            // semicolons. From the register line, item 2 is the address in decimal and item 5 is
            // the default value in prefixed notation.
            var prologueValues = prologue.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
            var regLineValues = regLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            var reg = new _Register();
            reg.Name = prologueValues[1].Trim();
            reg.Address = Convert.ToUInt32(regLineValues[2].Trim());
            reg.DefaultValue = ParseDefaultValue(regLineValues[5]);
            // Access is read only when the register line has exactly seven items, and is matched
            // case-insensitively to a RegAccess name; any other count gives ReadWrite, and an
            // unknown name throws from Enum.Parse.
            reg.Access = regLineValues.Length == 0x7 ? (RegAccess)Enum.Parse(typeof(RegAccess), regLineValues[6].Trim(), true) : RegAccess.ReadWrite;
            reg.Description = description;
            // Every register starts with a field spanning all 32 bits, named with a leading
            // underscore. TryParse leaves this field out of the gap and overlap check but still
            // adds it to the database.
            reg.Fields.Add(new _Field() { Name = $"_{reg.Name}", Offset = 0, Length = 32 });

            return reg;
        }

        /// <summary>
        /// The first character selects the base: 'b' is binary, 'h' is hexadecimal, anything else
        /// is decimal, and that character is always dropped. So "h1F" gives 31, "b101" gives 5 and
        /// "d10" gives 10; an empty string throws from First().
        /// </summary>
        static uint ParseDefaultValue(string defValueStr)
        {
            char prefix = defValueStr.First();
            string defValueIn = defValueStr.Substring(1);

            if (prefix == 'b')
            {
                return Convert.ToUInt32(defValueIn, 2);
            }
            else if (prefix == 'h')
            {
                return Convert.ToUInt32(defValueIn, 16);
            }
            else
            {
                return Convert.ToUInt32(defValueIn);
            }
        }

        static TokenListParser<RegIniToken, string> FieldDescComment
        {
            get
            {
                return from i in Token.EqualTo(RegIniToken.FieldDescComment)
                           .Apply(RegInifileTextParses.FieldDescComment)
                       select i;
            }
        }

        static TokenListParser<RegIniToken, EnumDefinition> FieldDesc
        {
            get
            {
                // The field spec token yields a pair of field name and predefined-values text,
                // which FillPredefValues turns into an EnumDefinition.
                return from i in Token.EqualTo(RegIniToken.FieldSpec)
                           .Apply(RegInifileTextParses.FieldDesc)
                       select FillPredefValues(i.Item1, i.Item2);
            }
        }

        /// <summary>
        /// The text is a count followed by that many value/description pairs, all comma-separated:
        /// for "2,h0,Off,h1,On" the count 2 requires 5 parts and maps 0 to Off and 1 to On. Empty
        /// or whitespace text returns an empty definition.
        /// </summary>
        static EnumDefinition FillPredefValues(string name, string predefValString)
        {
            var result = new EnumDefinition();
            if (!String.IsNullOrWhiteSpace(predefValString))
            {
                string[] valuesSplit = predefValString.Split(new[] { ',' });
                int predefValuesNum = Convert.ToInt32(valuesSplit[0]);
                // A part count other than twice the count plus one throws; because this runs
                // during Ini.TryParse, TryParse reports it as a failure with an empty position.
                if (valuesSplit.Length != (predefValuesNum * 2) + 1)
                    throw new Exception($"Unexpected number of predivined values for field '{name}'");

                // Values go through ParseDefaultValue, so each one needs a one-character base
                // prefix; descriptions are trimmed.
                var definition = Enumerable.Range(0, predefValuesNum)
                    .Select(i => new { value = ParseDefaultValue(valuesSplit[(i * 2) + 1].Trim()), desc = valuesSplit[(i * 2) + 2].Trim() });

                foreach (var d in definition)
                    result.Add(d.value, d.desc);
            }
            return result;
        }

        static TokenListParser<RegIniToken, _Field> FieldDefinition
        {
            get
            {
                // A field is its line, an optional description comment defaulting to an empty
                // string, and an optional predefined-values spec defaulting to an empty
                // EnumDefinition.
                return from fieldLine in Token.EqualTo(RegIniToken.FieldLine)
                       from fieldDescComment in FieldDescComment
                           .OptionalOrDefault("")
                       from fieldDesc in FieldDesc
                           .OptionalOrDefault(new EnumDefinition())
                       select CreateField(fieldLine.ToStringValue(), fieldDescComment, fieldDesc);
            }
        }

        static _Field CreateField(string fieldLine, string fieldDescComment, EnumDefinition fieldDesc)
        {
            // In the space-separated field line, item 0 is the name, item 3 the bit offset and
            // item 4 the bit length; both numbers are decimal and must fit in a byte.
            var fieldLineValues = fieldLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            return new _Field()
            {
                Name = fieldLineValues[0].Trim(),
                Offset = Convert.ToByte(fieldLineValues[3].Trim()),
                Length = Convert.ToByte(fieldLineValues[4].Trim()),
                Comment = fieldDescComment,
                PredefValues = fieldDesc,
            };
        }

        static TokenListParser<RegIniToken, _Register> Register
        {
            get
            {
                // The fields are appended after the whole-register field that CreateReg already
                // added, so file order is kept for the gap check in TryParse.
                return from register in RegisterLine
                       from fields in FieldDefinition.Many()
                       select FillRegister(register, fields);
            }
        }

        static _Register FillRegister(_Register r, _Field[] f)
        {
            r.Fields.AddRange(f);
            return r;
        }

        /// <summary>
        /// Holds what the grammar produced before TryParse copies it into the database; both arrays
        /// default to empty.
        /// </summary>
        private class IniContext
        {
            public Space[] Spaces { get; set; } = new Space[0];
            public _Register[] Registers { get; set; } = new _Register[0];
        }

        private class Space
        {
            public Space(string name, uint baseAddr, byte rangeSize)
            {
                Name = name;
                BaseAddress = baseAddr;
                RangeSizeInBits = rangeSize;
            }
            public string Name { get; set; }
            public uint BaseAddress { get; set; }
            public byte RangeSizeInBits { get; set; }
        }

        private class _Register
        {
            public string Name { get; set; }
            public uint Address { get; set; }
            public uint DefaultValue { get; set; }
            public RegAccess Access { get; set; }
            public String Description { get; set; }
            public List<_Field> Fields { get; set; } = new List<_Field>();
        }

        private class _Field
        {
            public string Name { get; set; }
            public byte Offset { get; set; }
            public byte Length { get; set; }
            public String Comment { get; set; }
            public EnumDefinition PredefValues { get; set; }
            /// <summary>
            /// Bits the field occupies within the register; offset 8 with length 4 gives 0xF00.
            /// </summary>
            public ulong Mask
            {
                get
                {
                    return ((1UL << Length) - 1) << Offset;
                }
            }
        }

        static TokenListParser<RegIniToken, IniContext> Ini
        {
            get
            {
                // Sections must appear in this order. AtEnd makes the parse fail unless every
                // token is consumed, and a missing spaces section gives an empty array.
                return
                    from direct in Direct.OptionalOrDefault()
                    from autodetect in Autodetect.OptionalOrDefault()
                    from spaces in Spaces.OptionalOrDefault(new Space[0])
                    from registers in Register.Many()
                        .AtEnd()
                    select new IniContext()
                    {
                        Spaces = spaces,
                        Registers = registers,
                    };
            }
        }

        /// <summary>
        /// Returns false, with error set and regDb null, when tokenizing or parsing fails.
        /// Otherwise it builds the database and returns true with error null; problems in the
        /// content are reported through regDb.Issues rather than as a failure.
        /// </summary>
        public static Boolean TryParse(String path, String input, out RegIniDatabase regDb, out ParserError error)
        {
            var iniTokens = default(Result<TokenList<RegIniToken>>);

            ParserError parserError = null;
            // If the tokenizer throws, iniTokens stays at its default, which has no value, so the
            // check below returns the captured error. A ParseException keeps its own position.
            try
            {
                iniTokens = RegIniTokenizer.Instance.TryTokenize(input);
            }
            catch (ParseException ex)
            {
                parserError = new ParserError(ex.Message, ex.ErrorPosition);
            }
            catch (Exception ex)
            {
                parserError = new ParserError(ex.Message, iniTokens.ErrorPosition);
            }

            if (!iniTokens.HasValue)
            {
                regDb = default(RegIniDatabase);
                error = parserError ?? new ParserError(iniTokens.ToString(), iniTokens.ErrorPosition);
                return false;
            }

            var iniParseResult = default(TokenListParserResult<RegIniToken, IniContext>);
            // Exceptions raised while building parse results, such as a bad number or a wrong
            // predefined-value count, are reported with an empty position.
            try
            {
                iniParseResult = Ini.TryParse(iniTokens.Value);
            }
            catch (Exception ex)
            {
                regDb = default(RegIniDatabase);
                error = new ParserError(ex.Message, Position.Empty);
                return false;
            }
            if (!iniParseResult.HasValue)
            {
                regDb = default(RegIniDatabase);
                error = new ParserError(iniParseResult.ToString(), iniParseResult.ErrorPosition);
                return false;
            }

            // The database is only created once parsing has fully succeeded.
            regDb = new RegIniDatabase(path);

            // Fill Spaces
            foreach (var s in iniParseResult.Value.Spaces)
            {
                // Only the first space with a given name is stored; later ones are skipped and,
                // when coherence logging is enabled, logged.
                if (regDb.Spaces.ContainsKey(s.Name))
                {
                    if (RegsOptions.RegDbCoherenceCheckingLoggingEnabled)
                    {
                        var m = RegInifileParserLogMessage.New($"Space definition with name '{s.Name}' already exists. All spaces definitions with same name will be skipped.");
                        Logs.Default.Error(m, "TryParse", "C:\\dev\\Privito\\_building\\Tools\\stable-v2.45\\src\\Privito\\Privito.Regs\\Internal\\RegInifileParserV3.cs", 389);
                    }
                }
                else
                {
                    regDb.Spaces.Add(s.Name, new RegSpace(s.Name, s.BaseAddress, s.RangeSizeInBits));
                }
            }

            // Fill Registers
            var fieldNames = new Dictionary<String, List<String>>();
            // fieldNames maps a field name to the registers that use it. dupNames maps a repeated
            // register name to the addresses of the kept and skipped definitions, and dupAddrs
            // maps a repeated address to their register names. All three are reported after the
            // loop.
            var dupNames = new Dictionary<String, List<UInt32>>();
            var dupAddrs = new Dictionary<UInt32, List<String>>();
            foreach (var r in iniParseResult.Value.Registers)
            {
                RegDefinition regDef;
                // The name check comes first, so a register that repeats both a name and an
                // address is recorded only as a name duplicate.
                if (regDb.Regs.Contains(r.Name))
                {
                    if (RegsOptions.RegDbCoherenceCheckingLoggingEnabled)
                    {
                        var m = RegInifileParserLogMessage.New($"Register definition with name '{r.Name}' already exists. All registers definitions with same name will be skipped.");
                        Logs.Default.Error(m, "TryParse", "C:\\dev\\Privito\\_building\\Tools\\stable-v2.45\\src\\Privito\\Privito.Regs\\Internal\\RegInifileParserV3.cs", 408);
                    }

                    if (dupNames.TryGetValue(r.Name, out var addressSet))
                    {
                        addressSet.Add(r.Address);
                    }
                    else
                    {
                        // The first list entry is the address of the register already stored under
                        // this name, so the list reads the kept address first, then each skipped
                        // one.
                        var originReg = regDb.Regs.GetRegisterByName(r.Name, false);
                        dupNames.Add(r.Name, new List<UInt32>() { (UInt32)originReg.Address, r.Address });
                    }

                    continue;
                }

                if (regDb.Regs.Contains((RegAddress)r.Address))
                {
                    if (RegsOptions.RegDbCoherenceCheckingLoggingEnabled)
                    {
                        String addr = String.Format("{0:X8}", r.Address);
                        var m = RegInifileParserLogMessage.New($"Register definition with address '{addr}' already exists. All registers definitions with same address will be skipped.");
                        Logs.Default.Error(m, "TryParse", "C:\\dev\\Privito\\_building\\Tools\\stable-v2.45\\src\\Privito\\Privito.Regs\\Internal\\RegInifileParserV3.cs", 429);
                    }

                    if (dupAddrs.TryGetValue(r.Address, out var nameSet))
                    {
                        nameSet.Add(r.Name);
                    }
                    else
                    {
                        // As with names, the register already stored at this address goes first in
                        // the list.
                        var originReg = regDb.Regs[(RegAddress)r.Address];
                        dupAddrs.Add(r.Address, new List<String>() { originReg.Name, r.Name });
                    }

                    continue;
                }

                regDef = regDb.Regs.Add(r.Name, (RegAddress)r.Address, r.DefaultValue, r.Access, r.Description);

                Boolean isThereDuplication = false;
                // Each field name that occurs more than once in this register produces an error.
                // The flag stops the overlap warning below; all fields, duplicates included, are
                // still added afterwards.
                var duplicatedFields = r.Fields.GroupBy(x => x.Name).Where(x => x.Count() > 1).Select(x => new { x.Key, Count = x.Count() });
                foreach (var n in duplicatedFields)
                {
                    isThereDuplication = true;
                    regDb.Issues.AddError($"Field definition duplication in the same Register. Register name: {r.Name}. Field: {n.Key}. Count: {n.Count}.", new String[] { r.Name });
                }

                // Build registers name co-occurrence
                foreach (var n in r.Fields.Select(x => x.Name).Distinct())
                {
                    // Each distinct field name is counted once per register, including the
                    // underscore-named whole-register field, whose name differs for each stored
                    // register.
                    fieldNames.TryGetValue(n, out var l);
                    l = l ?? new List<String>();
                    l.Add(r.Name);
                    fieldNames[n] = l;
                }

                // Detect bits overlaps and gaps
                UInt64 gaps = 0; // Gap detector
                // Both detectors are 64-bit so the masks of fields reaching bit 31 cannot overflow
                // when combined.
                UInt64 overlaps = 0; // Overlap detector
                var lastRegField = new { offset = (Byte)0, length = (Byte)0, mask = (UInt64)0 };
                var regFields = r.Fields.Where(x => x.Name != ("_" + r.Name));
                // Each field is compared only with the one before it in file order, starting from
                // an empty field at offset 0. bits spans from the previous offset to the end of
                // the current field, and any bit in it covered by neither field marks a gap. For
                // example, after offset 4 length 4 (mask 0xF0), a field at offset 10 length 2
                // (mask 0xC00) gives lengthToCheck 8, bits 0xFF0, and 0xFF0 ^ 0xCF0 leaves gap
                // bits 0x300. overlaps gathers bits shared by consecutive fields.
                foreach (var f in regFields)
                {
                    var lengthToCheck = f.Offset - lastRegField.offset + f.Length;
                    var bits = ((1UL << lengthToCheck) - 1) << lastRegField.offset;
                    gaps |= (bits ^ (lastRegField.mask | f.Mask));
                    overlaps |= (lastRegField.mask & f.Mask);

                    lastRegField = new { offset = f.Offset, length = f.Length, mask = f.Mask };
                }
                // Any bit left set in a detector yields one warning for the whole register.
                if (Convert.ToBoolean(gaps))
                    regDb.Issues.AddWarning($"Bits gaps. Register name: {r.Name}.", new String[] { r.Name });
                if (Convert.ToBoolean(overlaps) && !isThereDuplication)
                    regDb.Issues.AddWarning($"Bits overlaps. Register name: {r.Name}.", new String[] { r.Name });

                // Fill register fields
                foreach (var f in r.Fields)
                {
                    // Every parsed field, including the whole-register one and any duplicates, is
                    // added to the stored definition.
                    regDb.Regs.AddField(regDef, f.Name, f.Offset, f.Length, f.PredefValues, f.Comment);
                }
            }

            // An empty database is still a successful parse and gets only an informational issue.
            if (regDb.Regs.Count() == 0)
                regDb.Issues.AddInfo("The Database is empty.", null);

            // Addresses are printed as 'h' followed by eight hex digits, the same prefix
            // ParseDefaultValue reads.
            foreach (var d in dupNames.Select(x => new { Value = x.Key, Addresses = x.Value.Select(i => String.Format("h{0:X8}", i)) }))
                regDb.Issues.AddError($"Register name duplication. Register name: {d.Value}. Addresses: {String.Join(", ", d.Addresses)}.", new String[] { d.Value });
            foreach (var r in dupAddrs.Select(x => new { Key = x.Key, Value = x.Value }))
                regDb.Issues.AddError($"Register address duplication. Register address: h{r.Key:X8}. Registers: {String.Join(", ", r.Value)}.", r.Value.ToArray());
            // Only field names used by more than one register are reported.
            foreach (var f in fieldNames.Where(x => x.Value.Count > 1).Select(x => new { Value = x.Key, Names = x.Value }))
                regDb.Issues.AddWarning($"Field name duplication. Field name: {f.Value}. Registers: {String.Join(", ", f.Names)}.", f.Names.ToArray());

            error = null;
            return true;
        }
    }
}
