/*
 * Accepts everything: Validate returns an empty string, meaning no error, for any input.
 */
namespace ValUE.Business
{
    public class DtsiPropertyBlankValidator : IDtsiPropertyValidator
    {
        public string Validate(string value)
        {
            return string.Empty;
        }
    }
}
