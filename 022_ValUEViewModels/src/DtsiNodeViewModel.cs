/*
 * Builds the device-tree editor's node view models recursively and commits edits down the whole
 * subtree.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Tools.Mvvm;
using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// A node of the device-tree editor with its properties and child nodes, in document order.
    /// </summary>
    public class DtsiNodeViewModel : DtsiElementViewModel
    {
        public DtsiNodeViewModel(XDtsiNode node, IntermediateDeviceTreeXml intermediate, ChangesTracker tracker)
            : base(node, intermediate, tracker)
        {
            // A child that is an XDtsiNode becomes a nested DtsiNodeViewModel, so the constructor
            // recurses through the subtree; any other child is cast to XDtsiProperty and gets this
            // node as its parent.
            Children = node.Children.Select(x => x is XDtsiNode child
                    ? (DtsiElementViewModel)new DtsiNodeViewModel(child, intermediate, tracker)
                    : new DtsiPropertyViewModel((XDtsiProperty)x, intermediate, this, tracker))
                .ToObservableCollection();
        }

        public ObservableCollection<DtsiElementViewModel> Children { get; }

        public override void CommitChanges()
        {
            foreach (var child in Children)
            {
                child.CommitChanges();
            }
        }
    }
}
