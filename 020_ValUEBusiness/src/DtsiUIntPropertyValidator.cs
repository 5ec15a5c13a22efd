/*
 * Validate returns an empty string, reporting no error, for every input value.
 */
using Privito.Helpers;

namespace ValUE.Business
{
    public class DtsiUIntPropertyValidator : IDtsiPropertyValidator
    {
        public string Validate(string value)
        {
            return string.Empty;
        }
    }
}
