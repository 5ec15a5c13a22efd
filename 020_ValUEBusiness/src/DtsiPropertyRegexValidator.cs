/*
 * Checks a value against a regular expression, returning an empty string on a match and otherwise
 * a message naming the expected form.
 */
using System.Text.RegularExpressions;

namespace ValUE.Business
{
    public class DtsiPropertyRegexValidator : IDtsiPropertyValidator
    {
        public DtsiPropertyRegexValidator(string pattern, string hint)
        {
            _regex = new Regex(pattern);

            _hint = hint;
        }

        private Regex _regex { get; }

        private string _hint { get; }

        /// <summary>
        /// Uses the hint when one is given; otherwise it quotes the pattern, giving for example
        /// Unexpected value. Expected matching pattern: '^\d+$'.
        /// </summary>
        private string Expected => !string.IsNullOrEmpty(_hint) ?
            "Expected: " + _hint :
            $"Expected matching pattern: '{_regex}'";

        public string Validate(string value)
        {
            if (!_regex.IsMatch(value))
                return "Unexpected value. " + Expected;

            return string.Empty;
        }
    }
}
