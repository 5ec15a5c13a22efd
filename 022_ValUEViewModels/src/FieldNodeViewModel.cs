using Tools.Mvvm;
using Leaves = Privito.Leaves;

namespace ValUE.ViewModels
{
    /// <summary>
    /// A node of the fields editor's tree; InitNodes runs last in the constructor, so derived
    /// classes build their children there.
    /// </summary>
    public class FieldNodeViewModel : ViewModelBase
    {
        public FieldNodeViewModel(FieldsEditorViewModel editor, Leaves.IFieldNodeDefinition definition, FieldNodeViewModel parent)
        {
            Editor = editor;
            Definition = definition;
            Parent = parent;
            InitNodes();
        }

        public FieldsEditorViewModel Editor { get; }

        public Leaves.IFieldNodeDefinition Definition { get; }

        public FieldNodeViewModel Parent { get; }

        public virtual string Title => Definition.Name;

        protected virtual void InitNodes()
        {
        }
    }
}
