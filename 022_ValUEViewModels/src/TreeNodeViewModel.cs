using System;
using System.Collections.ObjectModel;
using System.Linq;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    /// <summary>
    /// One node of the device tree: the entity it shows, its children and the texts and views the
    /// tree shows for the selected node.
    /// </summary>
    public class TreeNodeViewModel : ViewModelBase
    {
        private string _name;
        private bool _isSelected;

        public TreeNodeViewModel(Object entityObject, string name)
        {
            EntityObject = entityObject;
            _name = name;
        }

        public Object EntityObject { get; }

        public ObservableCollection<TreeNodeViewModel> Children { get; } = new ObservableCollection<TreeNodeViewModel>();

        public virtual string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public TreeNodeNotificationCollection Notifications { get; } = new TreeNodeNotificationCollection();

        /// <summary>
        /// The message of the most severe notification, or null when there is none.
        /// </summary>
        public virtual string Status => Notifications.GetNotifications().FirstOrDefault()?.GetEffectiveMessage();

        public virtual bool IsChip => false;

        public virtual string DiscoveryDetails => null;

        /// <summary>
        /// The tree view selects the node whose IsSelected is set.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public void NavigateTo()
        {
            IsSelected = true;
        }

        public Object InfoContent { get; set; }

        public Object InfoControl { get; set; }

        public Object ActionContent { get; set; }

        public Object ActionControl { get; set; }
    }
}
