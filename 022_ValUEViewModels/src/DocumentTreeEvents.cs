/*
 * Three payload types: one holds a property name and an error flag, and two are empty so that only
 * their type carries meaning.
 */
namespace ValUE.ViewModels
{
    public class DtPropertiErrorNotification
    {
        public DtPropertiErrorNotification(string propName, bool hasError)
        {
            PropName = propName;
            HasError = hasError;
        }

        public string PropName { get; }
        public bool HasError { get; }
    }

    public class DtValidateDocumentNotification
    {
    }

    public class DtChangedEvent
    {
    }
}
