/*
 * Carries one failure from the device tree source reader: the message, the Superpower position,
 * and the text of the source line at that position. The static factories build it from a failed
 * tokenization result or a failed parse result, taking the source text from the token list's
 * location. ToString prints "(line,column): source line", then a line break, then the message.
 */
using Superpower.Model;

namespace Privito.DeviceTree.Dts
{
    public class DtsParserError
    {
        public DtsParserError(string message, Position pos, string sourceLine = "<undefined>")
        {
            this.Message = message;
            this.Position = pos;
            this.SourceLine = sourceLine;
        }

        public string Message { get; }
        public Position Position { get; }
        public string SourceLine { get; }

        public override string ToString()
        {
            return $"({this.Position.Line},{this.Position.Column}): {this.SourceLine}{System.Environment.NewLine}{this.Message}";
        }

        public static DtsParserError AtTokenization(Result<TokenList<DtsToken>> tokens)
        {
            // When the result has no error message, the result's own string form is used instead.
            return new DtsParserError(tokens.ErrorMessage ?? tokens.ToString(), tokens.ErrorPosition, DtsParserError.GetSourceLine(tokens.Location.Source, tokens.ErrorPosition));
        }

        public static DtsParserError AtParsing(TokenListParserResult<DtsToken, DtsDocument> parsed, Result<TokenList<DtsToken>> tokens)
        {
            return new DtsParserError(parsed.ErrorMessage ?? parsed.ToString(), parsed.ErrorPosition, DtsParserError.GetSourceLine(tokens.Location.Source, parsed.ErrorPosition));
        }

        public static DtsParserError AtParsing(TokenListParserResult<DtsToken, DtsChunk> parsed, Result<TokenList<DtsToken>> tokens)
        {
            return new DtsParserError(parsed.ErrorMessage ?? parsed.ToString(), parsed.ErrorPosition, DtsParserError.GetSourceLine(tokens.Location.Source, parsed.ErrorPosition));
        }

        private static string GetSourceLine(string source, Position errorPosition)
        {
            var p = errorPosition.Line > 0 ? errorPosition.Line - 1 : errorPosition.Line;
            return source.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None)[p];
        }
    }
}
