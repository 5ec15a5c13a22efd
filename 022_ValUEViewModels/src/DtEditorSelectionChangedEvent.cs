/*
 * Event payload that carries the device tree property view model selected in an editor, so
 * subscribers learn the new selection; it holds no other state.
 */
using Privito.Discovering;
using Tools.Common;
using Tools.Mvvm;
using ValUE.Common.Resources;
using Privito.Abstractions;
using Privito.Common;
using ValUE.Business;
using Privito.Common.Threading;
using Privito.DeviceTree;

namespace ValUE.ViewModels
{
    public class DtEditorSelectionChangedEvent
    {
        public DtsiPropertyViewModel Property { get; }
        public DtEditorSelectionChangedEvent(DtsiPropertyViewModel dtProperty)
        {
            this.Property = dtProperty;
        }
    }
}
