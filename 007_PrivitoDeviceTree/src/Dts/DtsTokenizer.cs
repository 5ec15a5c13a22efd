/*
 * Turns device tree source text into DtsToken tokens, and supplies text parsers that read the
 * content of single constructs. DtsTokenizer.Instance builds a Superpower tokenizer that skips
 * whitespace and both comment styles. It then tries its recognizers in the order they are
 * registered, so longer or more specific forms such as the format prefix, include statements and
 * labels come before shorter rules that would also match their first characters. Those recognizers
 * only mark token extents and return Unit. DtsTextParsers instead return the text, and for
 * identifiers, labels and references also the start position.
 */
using Superpower;
using Superpower.Display;
using Superpower.Model;
using Superpower.Parsers;
using Superpower.Tokenizers;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privito.DeviceTree.Dts
{
    /// <summary>
    /// Pairs parsed text with the source position where it began, as captured by DtsTextParsers.Pos
    /// before any characters are consumed.
    /// </summary>
    internal struct PositionedString
    {
        public Position Position { get; }
        public string String { get; }

        public PositionedString(Position pos, string str)
        {
            Position = pos;
            String = str;
        }
    }

    /// <summary>
    /// Kinds produced by DtsTokenizer.Instance; no rule there yields None, and Superpower uses the
    /// Example texts when describing a token kind in error messages.
    /// </summary>
    public enum DtsToken
    {
        None,

        [Token(Example = "/dts-v1/;")]
        FormatPrefix,

        IncludeStatement,

        [Token(Example = "{")]
        LCurlyBracket,
        [Token(Example = "}")]
        RCurlyBracket,
        [Token(Example = "=")]
        Assignment,
        [Token(Example = ",")]
        Colon,
        [Token(Example = ";")]
        Semicolon,
        [Token(Example = "// a comment")]
        LineComment,
        
        [Token(Example = "/", Description = "A special case of an Identifier for the Root node")]
        RootIdentifier,
        Identifier,
        Label,
        Reference,
        String,
        [Token(Example = "[01 02 03 04]")]
        ByteData,
        [Token(Example = "<01 02 03 04>")]
        CellData,
    }
    
    internal static class DtsTextParsers
    {
        public static TextParser<string> RootIdentifier { get
            {
                return
                    from chars in Character.EqualTo('/')
                    let id = $"{chars}"
                    select id;
            }
        }

        /// <summary>
        /// Succeeds without consuming input: the result carries the current position and leaves the
        /// remainder at the same span, so it can come first in a query to record where the
        /// following text starts.
        /// </summary>
        public static TextParser<Position> Pos { get
            {
                return new TextParser<Position>((TextSpan t) => Result.Value<Position>(t.Position, t, t));
            }
        }

        /// <summary>
        /// Many allows zero characters, so this succeeds with an empty string when the next
        /// character is not in the set; for "cpu@0 {" it yields "cpu@0" and stops at the space.
        /// </summary>
        public static TextParser<PositionedString> Identifier { get
            {
                return
                    from p in Pos
                    from chars in Character.LetterOrDigit.Or(Character.In(',', '.', '_', '+', '-', '?', '#', '@')).Many()
                    let str = new string(chars)
                    select new PositionedString(p, str);
            }
        }

        /// <summary>
        /// Same character set as Identifier plus ':', so a trailing colon stays in the result:
        /// "uart0: serial" gives "uart0:".
        /// </summary>
        public static TextParser<PositionedString> Label { get
            {
                return
                    from p in Pos
                    from chars in Character.LetterOrDigit.Or(Character.In(',', '.', '_', '+', '-', '?', '#', '@', ':')).Many()
                    let str = new string(chars)
                    select new PositionedString(p, str);
            }
        }

        /// <summary>
        /// The leading '&amp;' is required and kept in the text, so "&amp;gpio0" yields
        /// "&amp;gpio0" with the position of the ampersand.
        /// </summary>
        public static TextParser<PositionedString> Reference { get
            {
                return
                    from p in Pos
                    from start in Character.EqualTo('&')
                    from content in Character.LetterOrDigit.Or(Character.In(',', '.', '_', '+', '-', '?', '#', '@')).Many()
                    let c = "&" + new string(content)
                    select new PositionedString(p, c);
            }
        }

        /// <summary>
        /// Returns the characters between the quotes, without the quotes; content ends at the first
        /// quote character.
        /// </summary>
        public static TextParser<string> String { get
            {
                return
                    from start in Character.EqualTo('\"')
                    from content in Character.ExceptIn('\"').Many()
                    from end in Character.EqualTo('\"')
                    let c = new string(content)
                    select c;
            }
        }

        /// <summary>
        /// Yields the bracket content as raw text, for example "[01 02]" gives "01 02"; only ']'
        /// ends it, so the content may span lines.
        /// </summary>
        public static TextParser<string> ByteData { get
            {
                return
                    from start in Character.EqualTo('[')
                    from content in Character.Except(']').Many()
                    from end in Character.EqualTo(']')
                    let c = new string(content)
                    select c;
            }
        }

        /// <summary>
        /// Same shape as ByteData with angle brackets: "&lt;0x1 0x2&gt;" gives "0x1 0x2".
        /// </summary>
        public static TextParser<string> CellData { get
            {
                return
                    from start in Character.EqualTo('<')
                    from content in Character.Except('>').Many()
                    from end in Character.EqualTo('>')
                    let c = new string(content)
                    select c;
            }
        }

        /// <summary>
        /// Yields only the path, for example "#include \"board.dtsi\"" gives "board.dtsi";
        /// whitespace after the keyword may be absent.
        /// </summary>
        public static TextParser<string> IncludeDirective { get
            {
                return
                    from prefix in Span.EqualTo(@"#include")
                    from black in Character.WhiteSpace.Many()
                    from content in String.Or(CellData)
                    select content;
            }
        }

        /// <summary>
        /// Returns the whole comment, leading slashes included, as a string.
        /// </summary>
        public static TextParser<string> LineComment { get
            {
                return
                    from comment in Comment.CPlusPlusStyle
                    select comment.ToStringValue();
            }
        }
    }

    internal static class DtsTokenizer
    {
        /// <summary>
        /// The first character must be a letter, digit, '#' or '_'. Later characters may also be
        /// ',', '.', '+', '-', '?' or '@'.
        /// </summary>
        private static TextParser<Unit> DtsIdentifierToken { get
            {
                return
                    from first in Character.LetterOrDigit.Or(Character.In('#', '_'))
                    from content in Character.LetterOrDigit.Try().Or(Character.In(',', '.', '_', '+', '-', '?', '#', '@')).IgnoreMany()
                    select Unit.Value;
            }
        }

        /// <summary>
        /// Also accepts a letter or digit first. Because DtsIdentifierToken is registered earlier
        /// and accepts the same start, this rule is reached in practice only for text starting with
        /// '&amp;'.
        /// </summary>
        private static TextParser<Unit> DtsReferenceToken { get
            {
                return
                    from first in Character.LetterOrDigit.Or(Character.In('&'))
                    from content in Character.LetterOrDigit.Try().Or(Character.In(',', '.', '_', '+', '-', '?', '#', '@')).IgnoreMany()
                    select Unit.Value;
            }
        }
        
        /// <summary>
        /// The colon is part of the token, and the name must start with a letter or underscore.
        /// This rule is tried before DtsIdentifierToken, so "led0:" becomes one Label rather than
        /// an Identifier followed by a ':' that no rule matches.
        /// </summary>
        private static TextParser<Unit> DtsLabelToken { get
            {
                return
                    from l in Span.Regex(@"[a-zA-Z_][a-zA-Z0-9_]*:")
                    select Unit.Value;
            }
        }

        /// <summary>
        /// A backslash and the character after it are consumed as a pair, so "a\"b" stays one
        /// token. Try lets a backslash with nothing after it fall back to the plain Except branch.
        /// A string with no closing quote fails at end of input.
        /// </summary>
        private static TextParser<Unit> DtsStringToken { get
            {
                return
                    from start in Character.EqualTo('"')
                    from content in Character.EqualTo('\\').IgnoreThen(Character.AnyChar).Try().Value(Unit.Value).Or(Character.Except('"').Value(Unit.Value)).IgnoreMany()
                    from end in Character.EqualTo('"')
                    select Unit.Value;
            }
        }

        /// <summary>
        /// Any character except ']' is content, newlines included.
        /// </summary>
        private static TextParser<Unit> DtsByteDataToken { get
            {
                return
                    from start in Character.EqualTo('[')
                    from content in Character.Except(']').IgnoreMany()
                    from end in Character.EqualTo(']')
                    select Unit.Value;
            }
        }

        private static TextParser<Unit> DtsCellDataToken { get
            {
                return
                    from start in Character.EqualTo('<')
                    from content in Character.Except('>').IgnoreMany()
                    from end in Character.EqualTo('>')
                    select Unit.Value;
            }
        }

        /// <summary>
        /// Registered before the identifier rule, which also accepts a leading '#', so "#include"
        /// is not split off as an identifier.
        /// </summary>
        private static TextParser<Unit> IncludeStatementToken { get
            {
                return
                    from start in Span.EqualTo(@"#include")
                    from ws in Character.WhiteSpace.Many()
                    from content in IncludeRelaive.Or(IncludePredetermined)
                    select Unit.Value;
            }
        }

        private static TextParser<Unit> IncludeRelaive { get
            {
                return
                    from start in Character.EqualTo('"')
                    from content in Character.Except('"').IgnoreMany()
                    from end in Character.EqualTo('"')
                    select Unit.Value;
            }
        }

        private static TextParser<Unit> IncludePredetermined { get
            {
                return
                    from start in Character.EqualTo('<')
                    from content in Character.Except('>').IgnoreMany()
                    from end in Character.EqualTo('>')
                    select Unit.Value;
            }
        }

        public static Tokenizer<DtsToken> Instance { get
            {
                return new TokenizerBuilder<DtsToken>()
                    .Ignore(Span.WhiteSpace)
                    .Ignore(Comment.CStyle)
                    .Ignore(Comment.CPlusPlusStyle)
                    .Match(Span.EqualTo("/dts-v1/;"), DtsToken.FormatPrefix)
                    .Match(IncludeStatementToken, DtsToken.IncludeStatement)
                    .Match(Character.EqualTo('{'), DtsToken.LCurlyBracket)
                    .Match(Character.EqualTo('}'), DtsToken.RCurlyBracket)
                    .Match(Character.EqualTo('='), DtsToken.Assignment)
                    .Match(Character.EqualTo(','), DtsToken.Colon)
                    .Match(Character.EqualTo(';'), DtsToken.Semicolon)
                    .Match(Character.EqualTo('/'), DtsToken.RootIdentifier, true)
                    .Match(DtsLabelToken, DtsToken.Label)
                    .Match(DtsIdentifierToken, DtsToken.Identifier)
                    .Match(DtsReferenceToken, DtsToken.Reference)
                    .Match(DtsStringToken, DtsToken.String)
                    .Match(DtsByteDataToken, DtsToken.ByteData)
                    .Match(DtsCellDataToken, DtsToken.CellData)
                    .Build();
            }
        }
    }

    public enum DtsPropertyKind
    {
        Boolean,
        String,
        StringArray,
        ByteData,
        CellData,

        // Other names of the same kinds, as the DTSI editor calls them.
        Array32 = StringArray,
        /// <summary>
        /// Each alias shares the numeric value of its target, so Bytestring == ByteData is true and
        /// a switch cannot list both as separate cases.
        /// </summary>
        Bytestring = ByteData,
        Hexlist = CellData
    }
}
