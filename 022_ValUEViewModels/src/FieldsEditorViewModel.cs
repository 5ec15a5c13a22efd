/*
 * Builds the top level of a field tree from an entity's fields, choosing a view model type for
 * each field definition through CreateNode.
 */
using System.Collections.Generic;
using System.Linq;
using Tools.Mvvm;
using Leaves = Privito.Leaves;

namespace ValUE.ViewModels
{
    /// <summary>
    /// Shows the field layout of an entity (a leaf or a register) as a tree of field nodes.
    /// </summary>
    public class FieldsEditorViewModel : ViewModelBase
    {
        public FieldsEditorViewModel(IFieldsEditorEntity entity)
        {
            Entity = entity;
            // Each top-level field gets a null parent.
            Nodes = entity.Fields.Select(x => CreateNode(x, null)).ToList();
        }

        public IFieldsEditorEntity Entity { get; }

        public string Title => Entity.Title;

        public bool IsEnabled => Entity.IsEnabled;

        public List<FieldNodeViewModel> Nodes { get; }

        /// <summary>
        /// The first matching case wins, so a definition that implements both IFieldDefinition and
        /// IFieldCaseDefinition becomes a FieldViewModel; anything else gets a plain
        /// FieldNodeViewModel.
        /// </summary>
        public FieldNodeViewModel CreateNode(Leaves.IFieldNodeDefinition node, FieldNodeViewModel parent)
        {
            switch (node)
            {
                case Leaves.IFieldDefinition field:
                    return new FieldViewModel(this, field, parent);
                case Leaves.IFieldCaseDefinition fieldCase:
                    return new CaseFieldViewModel(this, fieldCase, parent);
                default:
                    return new FieldNodeViewModel(this, node, parent);
            }
        }
    }
}
