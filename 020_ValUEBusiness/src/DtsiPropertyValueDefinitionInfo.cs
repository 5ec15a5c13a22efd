/*
 * Carries what an editor needs for one property's value: its kind, the validator to apply and any
 * fixed list of allowed strings, all set once in the constructor.
 */
namespace ValUE.Business
{
    public class DtsiPropertyValueDefinitionInfo
    {
        public DtsiPropertyValueDefinitionInfo(DtsiValueKind kind, IDtsiPropertyValidator validator, string[] enumValues)
        {
            Kind = kind;
            Validator = validator;
            EnumValues = enumValues;
        }

        public DtsiValueKind Kind
        {
            get;
        }

        public IDtsiPropertyValidator Validator
        {
            get;
        }

        public string[] EnumValues
        {
            get;
        }
    }
}
