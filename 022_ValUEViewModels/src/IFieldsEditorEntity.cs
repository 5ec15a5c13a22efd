/*
 * Something shown in a fields editor, giving a title, an enabled flag and its field definitions.
 */
using Privito.Leaves;

namespace ValUE.ViewModels
{
    public interface IFieldsEditorEntity
    {
        string Title { get; }
        bool IsEnabled { get; }
        IFieldsDefinition Fields { get; }
    }
}
