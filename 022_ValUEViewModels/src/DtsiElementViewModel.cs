using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// An element (node or property) of the device-tree editor.
    /// </summary>
    public abstract class DtsiElementViewModel : ViewModelBaseExtended
    {
        protected readonly IntermediateDeviceTreeXml _intermediate;
        protected readonly ChangesTracker _tracker;
        private string _description;

        protected DtsiElementViewModel(XDtsiElement element, IntermediateDeviceTreeXml intermediate, ChangesTracker tracker)
        {
            DtsiElement = element;
            _intermediate = intermediate;
            _tracker = tracker;
        }

        public XDtsiElement DtsiElement { get; }

        public string Name => DtsiElement.FullName;

        public string Description
        {
            get => _description;
            protected set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Makes the current edits the element's new unchanged state.
        /// </summary>
        public abstract void CommitChanges();
    }
}
