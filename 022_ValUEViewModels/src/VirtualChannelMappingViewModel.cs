using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// One cell of the VC routing grid: the source channel routed to one target VC of the CSI
    /// port. Setting Source only changes the route in the manager; WriteMappings sends it.
    /// </summary>
    public class VirtualChannelMappingViewModel : ViewModelBaseExtended
    {
        private readonly VirtualChannelsViewModel _owner;
        private readonly VCRoute _route;

        public VirtualChannelMappingViewModel(VirtualChannelsViewModel owner, VCRoute route)
        {
            _owner = owner;
            _route = route;
            Target = new VirtualChannelViewModel((VirtualChannel)route.Target);
        }

        public VirtualChannelViewModel Target { get; }

        public VirtualChannelViewModel Source
        {
            get => _route.Src is VirtualChannel source ? new VirtualChannelViewModel(source) : null;
            set
            {
                _owner.ApplyMapping(value, Target);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        public bool IsActive => _route.IsActive;

        /// <summary>
        /// Called after the manager re-read the routes from the chip.
        /// </summary>
        public void Refresh()
        {
            InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(Source));
                RaisePropertyChanged(nameof(IsActive));
            });
        }
    }
}
