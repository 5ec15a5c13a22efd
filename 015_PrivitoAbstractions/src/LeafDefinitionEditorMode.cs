/*
 * Editor layout choice; Row is zero and the default.
 */
namespace Privito.Abstractions
{
    public enum LeafDefinitionEditorMode
    {
        Row,
        Column
    }
}
