using System;
using System.Collections.Generic;
using Privito.Common;
using Leaves = Privito.Leaves;

namespace ValUE.ViewModels
{
    public class CaseFieldViewModel : FieldNodeViewModel
    {
        public List<FieldNodeViewModel> Controls { get; } = new List<FieldNodeViewModel>();

        public CaseFieldViewModel(FieldsEditorViewModel editor, Leaves.IFieldCaseDefinition definition, FieldNodeViewModel parent) : base(editor, definition, parent)
        {
        }

        /// <summary>
        /// Builds one child view model per definition node, in definition order.
        /// </summary>
        protected override void InitNodes()
        {
            foreach (var node in Definition.Nodes)
            {
                var vm = Editor.CreateNode(node, this);
                Controls.Add(vm);
            }
        }

        public Leaves.IFieldCaseDefinition CaseExtension => Definition as Leaves.IFieldCaseDefinition;

        public Common.Utilities.ByteSequencer ConditionValue

        {
            get
            {
                if (HexNumberConvertor.ContainsHexPrefix(CaseExtension.ConditionValue))
                {
                    // The first two characters are dropped as the hex prefix, so the
                    // prefix is taken to be two characters long; the remaining text is handed to
                    // ByteSequencer as hex digits.
                    return new Common.Utilities.ByteSequencer(CaseExtension.ConditionValue.Substring(2));
                }
                // Without a hex prefix the text must parse as an unsigned 64-bit decimal, so a
                // negative, empty or oversized value throws when the property is read.
                return Common.Utilities.ByteSequencer.Create(UInt64.Parse(CaseExtension.ConditionValue));
            }
        }
    }
}
