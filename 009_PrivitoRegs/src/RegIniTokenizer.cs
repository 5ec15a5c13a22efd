/*
 * Splits register-description INI text into tokens line by line, with a small log-message wrapper
 * alongside. Each recognizer matches a line prefix and then consumes up to, but not including, the
 * line break, which the whitespace ignorer skips afterwards. Recognizers are tried in the order
 * they are added, and the first one that matches decides the token, so that order settles
 * overlapping prefixes.
 */
using Superpower;
using Superpower.Model;
using Superpower.Parsers;
using Superpower.Tokenizers;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privito.Regs
{ 
    /// <summary>
    /// Immutable text holder that can only be created through New or Format; the implicit
    /// conversion lets it be passed wherever a string is expected.
    /// </summary>
    public class RegInifileParserLogMessage
    {
        private string _message;

        private RegInifileParserLogMessage(string message)
        {
            _message = message;
        }

        public override string ToString()
        {
            return _message;
        }

        public static RegInifileParserLogMessage New(string message)
        {
            return new RegInifileParserLogMessage(message);
        }

        public static RegInifileParserLogMessage Format(string format, params object[] args)
        {
            return new RegInifileParserLogMessage(String.Format(format, args));
        }

        public static implicit operator string(RegInifileParserLogMessage value)
        {
            return value.ToString();
        }
    }

    public class RegIniTokenizer
    {
        private static TextParser<Unit> SpaceRange =>
            from space in Comment.ToEndOfLine(Span.EqualTo(";'"))
            select Unit.Value;

        private static TextParser<Unit> RegisterPrologue =>
            from _ in Comment.ToEndOfLine(Span.EqualTo("; REGISTER"))
            select Unit.Value;

        private static TextParser<Unit> RegisterDescComment =>
            from desc in Comment.ToEndOfLine(Span.EqualTo("; REG_DESC"))
            select Unit.Value;

        private static TextParser<Unit> FieldDescComment =>
            from desc in Comment.ToEndOfLine(Span.EqualTo("; Desc_"))
            select Unit.Value;


        private static TextParser<Unit> FieldSpec =>
            from spec in Comment.ToEndOfLine(Span.EqualTo(">>DESC"))
            select Unit.Value;

        private static TextParser<Unit> FieldLine =>
            from field in Comment.ToEndOfLine(Span.Regex(@"^[a-zA-Z][a-zA-Z0-9_\[\]:]*"))
            select Unit.Value;

        private static TextParser<Unit> RegisterLine =>
            from reg in Comment.ToEndOfLine(Span.Regex(@"^_[a-zA-Z0-9_\[\]:]*"))
            select Unit.Value;


        private static TextParser<Unit> BankDesk =>
            from reg in Comment.ToEndOfLine(Span.Regex(@"^>>BANK_DESC"))
            select Unit.Value;


        private static TextParser<Unit> AutoDetect =>
            from reg in Comment.ToEndOfLine(Span.Regex(@"^;'>>autodetect_reg"))
            select Unit.Value;


        /// <summary>
        /// Discards any line starting with ';' unless it continues with ' Desc', ' REGISTER', '
        /// REG_DESC' or an apostrophe, so those lines reach the matching recognizers below instead
        /// of being dropped.
        /// </summary>
        private static TextParser<Unit> CommentLine =>
            from _ in Comment.ToEndOfLine(Span.Regex(@"^;(?! Desc| REGISTER| REG_DESC|').*"))
            select Unit.Value;

        /// <summary>
        /// Being expression-bodied, each read builds a fresh tokenizer. SpaceRange accepts every
        /// line starting with ";'", so the autodetect and [SPACES] recognizers must stay ahead of
        /// it. FieldLine needs a leading letter, which keeps "[DIRECT]" and '_'-prefixed register
        /// lines out of it.
        /// </summary>
        public static Tokenizer<RegIniToken> Instance =>
            (new TokenizerBuilder<RegIniToken>())
            .Ignore(Span.WhiteSpace)
            .Ignore(CommentLine)
            .Match(RegisterPrologue, RegIniToken.RegisterPrologue)
            .Match(RegisterDescComment, RegIniToken.RegisterDescComment)
            .Match(RegisterLine, RegIniToken.RegisterLine)
            .Match(FieldLine, RegIniToken.FieldLine)
            .Match(FieldSpec, RegIniToken.FieldSpec)
            .Match(FieldDescComment, RegIniToken.FieldDescComment)
            .Match(Span.EqualTo("[DIRECT]"), RegIniToken.DirectSectionHeader)
            .Match(BankDesk, RegIniToken.BankDesc)
            .Match(AutoDetect, RegIniToken.AutodetectReg)
            .Match(Span.EqualTo(";'[SPACES]"), RegIniToken.SpacesSectionHeader)
            .Match(SpaceRange, RegIniToken.SpaceRange)
            .Build();

    }
}
