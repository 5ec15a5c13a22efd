/*
 * Text parsers that pull the descriptive text out of single lines the tokenizer has already
 * classified. Each one matches a fixed line prefix and then returns the rest of that line.
 * ParserError pairs a message with the input position it concerns.
 */
using Superpower;
using Superpower.Model;
using Superpower.Parsers;
using System;
using System.Linq;

namespace Privito.Regs
{
    public class ParserError
    {
        public ParserError(string message, Position errorPosition)
        {
            Message = message;
            Position = errorPosition;
        }

        public string Message { get; }
        public Position Position { get; }
    }

    public class RegInifileTextParses
    {
        public static TextParser<string> RegisterDescComment =>
                from reg in Span.Regex(@"^; REG_DESC [a-zA-Z0-9_:\[\]]* *")              
                from comment in from _ in Comment.ToEndOfLine(Span.EqualTo("")) select _
                select comment.ToStringValue();

        public static TextParser<string> FieldDescComment =>
            from field in Span.Regex(@"^; Desc_[a-zA-Z0-9_:\[\]]* *")
            from comment in from _ in Comment.ToEndOfLine(Span.EqualTo("")) select _
            select comment.ToStringValue();

        /// <summary>
        /// At least one space must follow &gt;&gt;DESC, and spaces around '=' are allowed. For
        /// example "&gt;&gt;DESC ctrl = enable bit" yields ("ctrl", "enable bit"), and the name
        /// part may be empty.
        /// </summary>
        public static TextParser<(string,string)> FieldDesc =>
            from f in Span.Regex(@"^>>DESC  *")
            from name in Span.Regex(@"[a-zA-Z0-9_:\[\]]*")
            from __ in Span.Regex(@" *= *")
            from comment in from i in Comment.ToEndOfLine(Span.EqualTo("")) select i
            select (name.ToStringValue(), comment.ToStringValue());

        public static TextParser<string> SpaceDef =>
            from _ in Span.Regex(@"^;'")
            from spadeDef in from i in Comment.ToEndOfLine(Span.EqualTo("")) select i
            select spadeDef.ToStringValue();
    }
}
