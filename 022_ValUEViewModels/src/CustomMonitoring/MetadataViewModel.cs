/*
 * Wraps monitoring metadata and turns each of its groups into a group box view model, in source
 * order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ValUE.Business.CustomMonitoring;

namespace ValUE.ViewModels.CustomMonitoring
{
    public class MetadataViewModel : ViewModelBaseExtended
    {
        public CustomMonitorMetadata Metadata { get; private set; }

        public MetadataViewModel(CustomMonitorMetadata metadata)
        {
            Metadata = metadata;
            // The groups are built once here, and a group holding an unsupported control type
            // makes this constructor throw.
            Groups = new ObservableCollection<GroupBoxControlViewModel>(Metadata.Groups.Select(x => new GroupBoxControlViewModel(x)));
        }

        public ObservableCollection<GroupBoxControlViewModel> Groups { get; private set; }
    }
}
