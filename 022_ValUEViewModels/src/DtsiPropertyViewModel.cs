/*
 * Wraps one device-tree property for editing. The constructor looks up the property's description
 * and value definition in the intermediate XML, then builds a value view model from them.
 * Committing passes straight to that value view model.
 */
using System.ComponentModel;
using Privito.DeviceTree.Dts;
using ValUE.Business;

namespace ValUE.ViewModels
{
    public class DtsiPropertyViewModel : DtsiElementViewModel
    {
        public DtsiPropertyViewModel(XDtsiProperty prop, IntermediateDeviceTreeXml intermediate, DtsiNodeViewModel dtsiNodeViewModel, ChangesTracker tracker)
          : base(prop, intermediate, tracker)
        {
            Value = BuildValue(prop, intermediate, dtsiNodeViewModel.DtsiElement as XDtsiNode, _tracker);
            Description = intermediate.GetDescription(prop);
        }

        private static DtsiPropertyValueViewModel BuildValue(XDtsiProperty prop, IntermediateDeviceTreeXml intermediate, XDtsiNode xDtsiNode, ChangesTracker _tracker)
        {
            DtsiPropertyValueDefinitionInfo info = intermediate.GetDtsiPropertyValueDefinition(prop);
            // The raw value comes from the wrapped element, which must be a DtsProperty or the
            // cast throws. The definition supplies its kind, validator and allowed enum values.
            return new DtsiPropertyValueViewModel(prop, info.Kind, ((DtsProperty)((XDtsiElement)prop).Element).Value, info.Validator, info.EnumValues, _tracker);
        }

        public DtsiPropertyValueViewModel Value { get; }

        public bool CanRemoveProperty => true;

        public override void CommitChanges()
        {
            // Only the value is committed here.
            Value.CommitChanges();
        }
    }
}
