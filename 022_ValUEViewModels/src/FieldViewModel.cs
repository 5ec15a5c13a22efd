/*
 * Wraps a field definition as an editor node, exposing its name, type, byte size and parameter and
 * index flags.
 */
using System;
using Leaves = Privito.Leaves;

namespace ValUE.ViewModels
{
    public class FieldViewModel : FieldNodeViewModel
    {
        public Leaves.IFieldDefinition FieldDefinition => (Leaves.IFieldDefinition)Definition;

        public FieldViewModel(FieldsEditorViewModel editor, Leaves.IFieldDefinition definition, FieldNodeViewModel parent) : base(editor, definition, parent)
        {
        }

        public override string Title 
        { 
            // The unit follows the number with no space and is singular only for size 1, so a size
            // of 4 gives a title ending in "[4bytes]".
            get { return string.Format("{0} ({1})", FieldDefinition.Name, FieldDefinition.Type) + " ["+ FieldDefinition.Size + (FieldDefinition.Size == 1? "byte":"bytes")+"]"; }
        }

        /// <summary>
        /// Virtual, so subclasses can report a size other than the definition's.
        /// </summary>
        public virtual uint Size => FieldDefinition.Size;

        public bool IsParameter { get { return FieldDefinition.IsParameter; } }
        public bool IsIndex { get { return FieldDefinition.IsIndex; } }
    }
}
