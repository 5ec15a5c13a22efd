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

        public Object InfoContent { get; set; }

        public Object InfoControl { get; set; }

        public Object ActionContent { get; set; }

        public Object ActionControl { get; set; }
    }
}
