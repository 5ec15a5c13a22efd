/*
 * Parses device tree source text into a tree of nodes and properties, using Superpower parser
 * combinators over tokens from DtsTokenizer. Small token parsers for identifiers, labels,
 * references, strings, byte data and cell data produce DtsValue objects. Each value carries both
 * its display words and its raw bytes, and these parsers compose into properties, nodes and a root
 * node. There are three public entry pairs: a full document that must start with a format prefix
 * token, the same document converted to DeviceTreeInfo, and a chunk form for include-style files.
 * Each Try method tokenizes first and then parses, reporting the failing stage through
 * DtsParserError, while the throwing methods wrap those Try methods.
 */
namespace Privito.DeviceTree.Dts
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using Superpower;
  using Superpower.Model;
  using Superpower.Parsers;

  public class DtsParser
    {
        private static TokenListParser<DtsToken, object> DtsRootNodeIdentifier =>
            from n in Token.EqualTo(DtsToken.RootIdentifier).Apply(DtsTextParsers.RootIdentifier) select (object)n;

        private static TokenListParser<DtsToken, PositionedString> DtsIdentifier =>
            from i in Token.EqualTo(DtsToken.Identifier).Apply(DtsTextParsers.Identifier) select i;

        private static TokenListParser<DtsToken, PositionedString> DtsLabel =>
            from i in Token.EqualTo(DtsToken.Label).Apply(DtsTextParsers.Label) select i;

        private static TokenListParser<DtsToken, PositionedString> DtsReferenceIdentifier =>
            from i in Token.EqualTo(DtsToken.Reference).Apply(DtsTextParsers.Reference) select i;

        /// <summary>
        /// A string becomes a value whose raw bytes are its ASCII encoding plus a NUL terminator,
        /// so "ok" yields 6F 6B 00.
        /// </summary>
        private static TokenListParser<DtsToken, DtsValue> DtsString =>
            from n in Token.EqualTo(DtsToken.String).Apply(DtsTextParsers.String) select DtsValue.CreateString(n, StringToBytes(n));

        private static byte[] StringToBytes(string s)
        {
            return Encoding.ASCII.GetBytes(s + "\0");
        }

        /// <summary>
        /// The display words come from a plain Split on spaces, while the raw bytes come from
        /// BytesArrayToBytes, which drops empty entries.
        /// </summary>
        private static TokenListParser<DtsToken, DtsValue> DtsByteData =>
            from x in Token.EqualTo(DtsToken.ByteData).Apply(DtsTextParsers.ByteData)
            select DtsValue.CreateByteDataArray(x.Split(' '), BytesArrayToBytes(x));

        private static string[] SplitToWords(string s) => s.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
        
        /// <summary>
        /// Each word is parsed as one hexadecimal byte, so "0a ff" yields {0x0A, 0xFF}; a word
        /// longer than one byte or not hex makes Convert.ToByte throw.
        /// </summary>
        private static byte[] BytesArrayToBytes(string s)
        {
            return SplitToWords(s)
                .Select(b => Convert.ToByte(b, 16))
                .ToArray();
        }

        /// <summary>
        /// Any line comments that come before the cell group are skipped and their text is lost.
        /// </summary>
        private static TokenListParser<DtsToken, DtsValue> DtsCellData =>
            from x in Token.EqualTo(DtsToken.LineComment).Many().IgnoreThen(Token.EqualTo(DtsToken.CellData))
                .Apply(DtsTextParsers.CellData)
            select DtsValue.CreateCellDataArray(x.Split(' '), CellsArrayToBytes(x));

        /// <summary>
        /// Each cell word contributes four bytes or none, so "0x10 7" yields 8 bytes.
        /// </summary>
        private static byte[] CellsArrayToBytes(string s)
        {
            return SplitToWords(s)
                .SelectMany(i => ConvertToBytesIfStringNumberLiteral(i))
                .ToArray();
        }

        /// <summary>
        /// Hex and decimal literals are parsed as 32-bit unsigned values. BitConverter gives host
        /// byte order, so reversing it on a little-endian host gives big-endian bytes: "0x1234"
        /// becomes 00 00 12 34. Values above uint.MaxValue make Convert throw. Any other word, such
        /// as a reference, contributes no bytes.
        /// </summary>
        private static IEnumerable<byte> ConvertToBytesIfStringNumberLiteral(string s)
        {
            if (Regex.IsMatch(s, "^(0[xX][0-9A-Fa-f]+)$"))
            {
                return BitConverter.GetBytes(Convert.ToUInt32(s, 16)).Reverse();
            }

            if (Regex.IsMatch(s, "^([0-9]+)$"))
            {
                return BitConverter.GetBytes(Convert.ToUInt32(s, 10)).Reverse();
            }

            return new byte[] { };
        }
        
        /// <summary>
        /// Groups separated by Colon tokens are merged into one cell value; the where clause turns
        /// an empty group list into a parse failure, which JoinCellData relies on.
        /// </summary>
        private static TokenListParser<DtsToken, DtsValue> DtsCellDataOneOrMany =>
            from cells in DtsCellData.ManyDelimitedBy(Token.EqualTo(DtsToken.Colon))
            where cells.Length > 0
            select JoinCellData(cells);

        /// <summary>
        /// A single group is returned unchanged. With several groups, the word arrays and the raw
        /// byte arrays are each concatenated in order, so &lt;1&gt; and &lt;2&gt; become words
        /// {"1","2"} with 8 raw bytes.
        /// </summary>
        private static DtsValue JoinCellData(IEnumerable<DtsValue> cells)
        {
            if (cells.Count() == 1)
            {
                return cells.FirstOrDefault();
            }
            else if (cells.Count() > 1)
            {
                var cellValues = cells.SelectMany(c => c.Value as string[]).ToArray();
                var cellRawValues = cells.SelectMany(c => c.RawValue).ToArray();
                return DtsValue.CreateCellDataArray(cellValues, cellRawValues);
            }
            else
            {
                // This is not reached, because DtsCellDataOneOrMany rejects an empty group list
                // as a parse failure.
                throw new Exception("Unexpected zero length cell sequence");
            }
        }

        /// <summary>
        /// The alternatives are tried as string first, then byte data, then cell data.
        /// </summary>
        private static TokenListParser<DtsToken, DtsValue> DtsPropertyValue
              => DtsString.Or(DtsByteData).Or(DtsCellDataOneOrMany).Named("DtsPropertyValue");

        /// <summary>
        /// Comments before the property are consumed and dropped. Only the first trailing comment
        /// is kept, with leading spaces, tabs and slashes trimmed, and it is null when there is
        /// none.
        /// </summary>
        private static TokenListParser<DtsToken, DtsElement> DtsProperty =>
            from prefixComment in Token.EqualTo(DtsToken.LineComment).Many()
            from prop_id in DtsIdentifier
            from a in Token.EqualTo(DtsToken.Assignment)
            from v in DtsPropertyValue
            from b in Token.EqualTo(DtsToken.Semicolon)
            from deskComment in Token.EqualTo(DtsToken.LineComment).Apply(DtsTextParsers.LineComment).Many().Select(c => c.FirstOrDefault()?.TrimStart(' ', '\t', '/'))
            select (DtsElement)new DtsProperty(prop_id.String, v, deskComment);


        /// <summary>
        /// This parser handles string lists: it matches several strings separated by Colon tokens.
        /// Unlike DtsProperty, it keeps at most one trailing comment and uses an empty string
        /// rather than null when none follows.
        /// </summary>
        private static TokenListParser<DtsToken, DtsElement> DtsPropertyStringArray =>
            from prefixComment in Token.EqualTo(DtsToken.LineComment).Many()
            from prop_id in DtsIdentifier
            from a in Token.EqualTo(DtsToken.Assignment)
            from elements in Superpower.Parse.Ref(() => DtsString).ManyDelimitedBy(Token.EqualTo(DtsToken.Colon))
            from b in Token.EqualTo(DtsToken.Semicolon)
            from deskComment in Token.EqualTo(DtsToken.LineComment).Select(c => c.ToStringValue().TrimStart(' ', '\t', '/')).OptionalOrDefault(string.Empty)
            select (DtsElement)new DtsProperty(prop_id.String, DtsValue.CreateStringArray(elements.Select(e => e.Value as string).ToArray(), StringsArrayToBytes(elements.Select(e => e.Value as string).ToArray())), deskComment);

            /// <summary>
            /// The strings are joined with NUL and given a final NUL, so {"a","b"} yields 61 00 62
            /// 00.
            /// </summary>
            private static byte[] StringsArrayToBytes(string[] s)
            {
                return StringToBytes(string.Join("\0", s));
            }

        /// <summary>
        /// This parser handles a bare identifier followed by a semicolon, which becomes a boolean
        /// property with no value.
        /// </summary>
        private static TokenListParser<DtsToken, DtsElement> DtsPropertyBoolean =>
            from prefixComment in Token.EqualTo(DtsToken.LineComment).Many()
            from prop_id in DtsIdentifier
            from b in Token.EqualTo(DtsToken.Semicolon)
            from deskComment in Token.EqualTo(DtsToken.LineComment).Select(c => c.ToStringValue().TrimStart(' ', '\t', '/')).OptionalOrDefault(string.Empty)
            select (DtsElement)new DtsProperty(prop_id.String, DtsValue.CreateBoolean(), deskComment);

        private static TokenListParser<DtsToken, Token<DtsToken>> OpenCurlyBracket => Token.EqualTo(DtsToken.LCurlyBracket);

        private static TokenListParser<DtsToken, Token<DtsToken>> CloseCurlyBracket => Token.EqualTo(DtsToken.RCurlyBracket);

        /// <summary>
        /// The choices are ordered so that a node is tried before a boolean, which is tried before
        /// a single-value property and then a string list. Try makes each failed choice rewind, so
        /// a multi-string property that fails in DtsProperty at the missing semicolon is then
        /// matched by DtsPropertyStringArray. Because this is an initialized static property, the
        /// node parser it builds reaches back to it only through Parse.Ref, so the recursive
        /// reference is read at parse time rather than during type initialization.
        /// </summary>
        private static TokenListParser<DtsToken, DtsElement> DtsNodeContent { get; }
                      = DtsNode.Try().Or(DtsPropertyBoolean.Try()).Or(DtsProperty.Try()).Or(DtsPropertyStringArray.Try()).Named("DtsNode Content");

        /// <summary>
        /// The root node is always named "/" whatever the root token text was, and it must be
        /// followed by a semicolon.
        /// </summary>
        private static TokenListParser<DtsToken, DtsNode> DtsRootNode =>
            from node_id in DtsRootNodeIdentifier
            from subNodes in Superpower.Parse.Ref(() => DtsNodeContent.Many()).Between(OpenCurlyBracket, CloseCurlyBracket)
            from b in Token.EqualTo(DtsToken.Semicolon)
            from postfixComment in Token.EqualTo(DtsToken.LineComment).Many()
            select new DtsNode("/", subNodes);


        /// <summary>
        /// Child nodes may be named by an identifier or a reference. An optional label's text is
        /// prepended directly with no separator, and comments around the node are discarded.
        /// </summary>
        private static TokenListParser<DtsToken, DtsElement> DtsNode =>
            from prefixComment in Token.EqualTo(DtsToken.LineComment).Many()
            from label in DtsLabel.Optional()
            from node_id in DtsIdentifier.Or(DtsReferenceIdentifier)
            from subNodes in Superpower.Parse.Ref(() => DtsNodeContent.Many()).Between(OpenCurlyBracket, CloseCurlyBracket)
            from b in Token.EqualTo(DtsToken.Semicolon)
            from postfixComment in Token.EqualTo(DtsToken.LineComment).Many()
            select (DtsElement)new DtsNode(label.HasValue ? label.Value.String + node_id.String : node_id.String, subNodes);

        /// <summary>
        /// AtEnd makes the parse fail unless every token after the format prefix belongs to the
        /// single root node.
        /// </summary>
        private static TokenListParser<DtsToken, DtsDocument> DtsDocument { get; } =
            from preifx in Token.EqualTo(DtsToken.FormatPrefix)
            from d in DtsRootNode.AtEnd()
            select new DtsDocument(d);

        /// <summary>
        /// Tokenizer exceptions are caught so that errors are returned rather than thrown. A
        /// ParseException supplies its own position, while any other exception takes the position
        /// of the still-default result. The caught error wins over the tokenizer's own error when
        /// tokenization produced no value.
        /// </summary>
        public static bool TryParse(string text, out DtsDocument value, out DtsParserError errorObj)
        {
            Result<TokenList<DtsToken>> tokenized = default;
            DtsParserError errorObj0 = null;

            try
            {
                tokenized = DtsTokenizer.Instance.TryTokenize(text);
            }
            catch (ParseException ex)
            {
                errorObj0 = new DtsParserError(ex.Message, ex.ErrorPosition, "<undefined>");
            }
            catch (Exception ex)
            {
                errorObj0 = new DtsParserError(ex.Message, tokenized.ErrorPosition, "<undefined>");
            }

            if (!tokenized.HasValue)
            {
                value = null;
                errorObj = errorObj0 ?? DtsParserError.AtTokenization(tokenized);
                return false;
            }

            var result = DtsDocument.TryParse(tokenized.Value);

            if (!result.HasValue)
            {
                value = null;
                errorObj = DtsParserError.AtParsing(result, tokenized);
                return false;
            }

            value = result.Value;
            errorObj = null;
            return true;
        }

        /// <summary>
        /// This method wraps TryParse and throws a plain Exception carrying the error text when
        /// parsing fails.
        /// </summary>
        public static DtsDocument Parse(string text)
        {
            if (TryParse(text, out DtsDocument value, out DtsParserError errorObj))
            {
                return value;
            }
            throw new Exception(errorObj.ToString());
        }

        /// <summary>
        /// This method runs the same tokenize-then-parse pipeline as TryParse, but maps the parsed
        /// document into DeviceTreeInfo objects.
        /// </summary>
        public static bool TryParse2(string text, out DeviceTreeInfo value, out DtsParserError errorObj)
        {
            Result<TokenList<DtsToken>> tokenized = default;
            DtsParserError errorObj0 = null;

            try
            {
                tokenized = DtsTokenizer.Instance.TryTokenize(text);
            }
            catch (ParseException ex)
            {
                errorObj0 = new DtsParserError(ex.Message, ex.ErrorPosition, "<undefined>");
            }
            catch (Exception ex)
            {
                errorObj0 = new DtsParserError(ex.Message, tokenized.ErrorPosition, "<undefined>");
            }

            if (!tokenized.HasValue)
            {
                value = null;
                errorObj = errorObj0 ?? DtsParserError.AtTokenization(tokenized);
                return false;
            }

            var result = DtsDocument.TryParse(tokenized.Value);

            if (!result.HasValue)
            {
                value = null;
                errorObj = DtsParserError.AtParsing(result, tokenized);
                return false;
            }

            value = ToDeviceTreeTextSource(result.Value);
            errorObj = null;
            return true;
        }

        private static DeviceTreeInfo ToDeviceTreeTextSource(DtsDocument doc)
        {
            return new DeviceTreeInfo(ToDeviceTreeNode(doc.Root));
        }

        /// <summary>
        /// Conversion recurses through child nodes, mapping each node's properties and sub-nodes.
        /// </summary>
        private static DtNodeInfo ToDeviceTreeNode(DtsNode node)
        {
            return new DtNodeInfo(
                node.Name,
                node.Properties.Select(p => ToDeviceTreeProperty(p)),
                node.Nodes.Select(n => ToDeviceTreeNode(n)));
        }

        /// <summary>
        /// Each access builds a new dictionary of formatters keyed by property kind. A boolean
        /// gives an empty string, strings are quoted, and string lists become "a", "b". Byte words
        /// go inside square brackets and cell words inside angle brackets, so {"0x1","2"} gives
        /// &lt;0x1 2&gt;.
        /// </summary>
        internal static Dictionary<DtsPropertyKind, Func<object, string>> ValueMapper =>
            new Dictionary<DtsPropertyKind, Func<object, string>>() {
            { DtsPropertyKind.Boolean,   (_) => ""},
            { DtsPropertyKind.String,   (v) => $"\"{v}\""},
            { DtsPropertyKind.StringArray,   (v) => string.Join(", ", ((string[])v).Select(s => "\"" + s + "\""))  ?? ""},
            { DtsPropertyKind.ByteData,   (v) => "[" + string.Join(" ", (string[])v) + "]"},
            { DtsPropertyKind.CellData,   (v) => "<" + string.Join(" ", (string[])v) + ">"}
        };


        /// <summary>
        /// The property's raw bytes are passed through alongside the value produced by GetValue.
        /// </summary>
        private static DtPropertyInfo ToDeviceTreeProperty(DtsProperty prop)
        {
            return new DtPropertyInfo(prop.Name, prop.RawValue, prop.GetValue());
        }

        /// <summary>
        /// On failure, the error text is wrapped in a fixed message.
        /// </summary>
        public static DeviceTreeInfo Parse2(string text)
        {
            if (TryParse2(text, out DeviceTreeInfo value, out DtsParserError errorObj))
            {
                return value;
            }
            throw new Exception($"Failed to parse DTSpec file. {errorObj}.");
        }

        /// <summary>
        /// A chunk's top-level node must be named by a reference and cannot take a label.
        /// </summary>
        private static TokenListParser<DtsToken, DtsNode> DtsChunkRootNode =>
            from prefixComment in Token.EqualTo(DtsToken.LineComment).Many()
            from node_id in DtsReferenceIdentifier
            from subNodes in Superpower.Parse.Ref(() => DtsNodeContent.Many()).Between(OpenCurlyBracket, CloseCurlyBracket)
            from b in Token.EqualTo(DtsToken.Semicolon)
            from postfixComment in Token.EqualTo(DtsToken.LineComment).Many()
            select new DtsNode(node_id.String, subNodes);

        /// <summary>
        /// Zero or more reference nodes are gathered under a synthetic "/" root, so a chunk
        /// containing no nodes still yields an empty root.
        /// </summary>
        private static TokenListParser<DtsToken, DtsNode> DtsChunkNodes =>
            from nodes in DtsChunkRootNode.Many()
            select new DtsNode("/", nodes);

        private static TokenListParser<DtsToken, string> IncludeDirective =>
            from n in Token.EqualTo(DtsToken.IncludeStatement).Apply(DtsTextParsers.IncludeDirective) select n;

        /// <summary>
        /// Include directives are matched and then discarded. The body is either a full root node
        /// or reference-rooted nodes, needs no format prefix, and must consume all remaining
        /// tokens.
        /// </summary>
        private static TokenListParser<DtsToken, DtsChunk> DtsChunk =>
            from include in IncludeDirective.Many()
            from doc in DtsRootNode.Or(DtsChunkNodes).AtEnd().Select(n => new DtsChunk(n))
            select doc;


        /// <summary>
        /// This method follows the same pipeline and error handling as TryParse, but uses the chunk
        /// grammar.
        /// </summary>
        public static bool TryParseChunk(string text, out DtsChunk value, out DtsParserError errorObj)
        {
            Result<TokenList<DtsToken>> tokenized = default;
            DtsParserError errorObj0 = null;

            try
            {
                tokenized = DtsTokenizer.Instance.TryTokenize(text);
            }
            catch (ParseException ex)
            {
                errorObj0 = new DtsParserError(ex.Message, ex.ErrorPosition, "<undefined>");
            }
            catch (Exception ex)
            {
                errorObj0 = new DtsParserError(ex.Message, tokenized.ErrorPosition, "<undefined>");
            }

            if (!tokenized.HasValue)
            {
                value = null;
                errorObj = errorObj0 ?? DtsParserError.AtTokenization(tokenized);
                return false;
            }

            var result = DtsChunk.TryParse(tokenized.Value);

            if (!result.HasValue)
            {
                value = null;
                errorObj = DtsParserError.AtParsing(result, tokenized);
                return false;
            }

            value = result.Value;
            errorObj = null;
            return true;
        }

        /// <summary>
        /// Unlike Parse, the thrown message here leaves out the parser error details.
        /// </summary>
        public static DtsChunk ParseChunk(string text)
        {
            if (TryParseChunk(text, out DtsChunk value, out DtsParserError errorObj))
            {
                return value;
            }
            throw new Exception("Failed to parse dtsi chunk.");
        }

        /// <summary>
        /// The chunk's root, whether real or synthetic, is converted the same way as a full
        /// document.
        /// </summary>
        public static DeviceTreeInfo ParseChunkToDeviceTreeTextSource(string text)
        {
            var chunk = ParseChunk(text);
            return new DeviceTreeInfo(ToDeviceTreeNode(chunk.Root));
        }
    }
}
