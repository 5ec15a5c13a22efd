/*
 * Toggle filter for one plugin action group. Changing Enabled asks the parent to re-announce its
 * visible actions. Matches compares an action's configured group name with this group's name.
 */
using ValUE.Business.Plugins;
using Tools.Common;
using Tools.Mvvm;

namespace ValUE.ViewModels
{
    public class PluginActionGroupFilterViewModel : ViewModelBaseExtended
    {
        PluginActionsViewModel _parent;
        PluginActionGroup _group;

        public PluginActionGroupFilterViewModel(PluginActionsViewModel parent, PluginActionGroup group)
        {
            _parent = parent;
            _group = group;
        }
        public string Name { get { return _group.Name; } }

        bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // The parent is notified only when the value actually changes.
                if (SetProperty(ref _enabled, value))
                {
                    _parent.RaisePropertyChangedVisibleActions();
                }
            }
        }

        public bool Matches(PluginAction action)
        {
            return action.Config.Group == _group.Name;
        }
    }
}
