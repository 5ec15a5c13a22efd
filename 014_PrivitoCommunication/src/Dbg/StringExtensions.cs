using System.Linq;

namespace Privito.Communication.Dbg
{
    public static class StringExtensions
    {
        public static string ToLiteral(this string input, string excludes = "")
        {
            // This capacity is only a starting size, because escapes make the output longer.
            var literal = new System.Text.StringBuilder(input.Length + 2);
            literal.Append("\"");
            foreach (var c in input)
            {
                // Characters in excludes are appended unescaped, even control characters.
                if (excludes.Length > 0 && excludes.Contains(c))
                {
                    literal.Append(c);
                    continue;
                }

                switch (c)
                {
                    case '\'':
                        literal.Append(@"\'");
                        break;
                    case '"':
                        literal.Append("\\\"");
                        break;
                    case '\\':
                        literal.Append(@"\\");
                        break;
                    case '\0':
                        literal.Append(@"\0");
                        break;
                    case '\a':
                        literal.Append(@"\a");
                        break;
                    case '\b':
                        literal.Append(@"\b");
                        break;
                    case '\f':
                        literal.Append(@"\f");
                        break;
                    case '\n':
                        literal.Append(@"\n");
                        break;
                    case '\r':
                        literal.Append(@"\r");
                        break;
                    case '\t':
                        literal.Append(@"\t");
                        break;
                    case '\v':
                        literal.Append(@"\v");
                        break;
                    default:
                        // Printable ASCII characters.
                        if (c >= 0x20 && c <= 0x7e)
                        {
                            literal.Append(c);
                        }
                        // Fallback to Unicode escape sequence.
                        else
                        {
                            literal.Append(@"\u");
                            literal.Append(((int)c).ToString("x4"));
                        }
                        break;
                }
            }
            literal.Append("\"");
            return literal.ToString();
        }

        public static string ToLiteralMultiline(this string input)
        {
            // The input is split on LF and each line is quoted on its own. The joining LFs stay
            // real newlines, while any CR left at a line end is escaped as \r.
            var lines = input.Split('\n');
            return string.Join("\n", lines.Select(l => l.ToLiteral()));
        }
    }
}
