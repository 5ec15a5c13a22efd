/*
 * Validates a property value given as text and returns a string result.
 */
namespace ValUE.Business
{
    public interface IDtsiPropertyValidator
    {
        string Validate(string value);
    }
}
