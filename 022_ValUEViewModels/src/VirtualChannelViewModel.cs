using ValUE.Business;

namespace ValUE.ViewModels
{
    /// <summary>
    /// One virtual channel of a port, as a choice in the VC lists; a null Id is the disabled
    /// channel.
    /// </summary>
    public class VirtualChannelViewModel : ViewModelBaseExtended
    {
        public VirtualChannelViewModel(VirtualChannel entity)
        {
            Entity = entity;
        }

        public VirtualChannel Entity { get; }

        public int? Id => Entity.Id;

        public string Name => Id.HasValue ? $"VC{Id}" : "Disabled";

        public override string ToString() => Name;
    }
}
