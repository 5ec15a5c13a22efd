/*
 * Lists the APhy links of a port's network for BIST and keeps the list in step with event
 * aggregator messages. A discovery that changes or replaces this port's topology re-raises
 * IsEnabled and refreshes every BIST link. Links added from this port's chips are inserted and the
 * list is re-sorted, and removed links are dropped. Collection changes run on the UI thread.
 */
using System.Linq;
using System.Windows.Input;
using ValUE.Business;
using ValUE.Common.Resources;
using Privito.Communication.APhy;
using Privito.Discovering;
using Tools.Mvvm;
using PubSubEvents = Privito.Common.PubSubEvents;
using ValUE.Business.Programming;

namespace ValUE.ViewModels
{
	public class PortLevelBistViewModel : ViewModelBaseExtended
	{
		#region Private Members

		private Port _port;
		private System.Collections.ObjectModel.ObservableCollection<APhyLinkViewModel> _links;
		private bool _showUpLink;

		#endregion

		#region Constructor

		public PortLevelBistViewModel(Port port)
		{
			_port = port;

		    Links = _port.Network.APhyLinks.Select(x =>new APhyLinkViewModel(x)).ToObservableCollection();

			PubSubEvents.EventAggregator.Subscribe<NetworkDiscoveryCompletedEvent>(x => x.Network.Port == _port && (x.TopologyChanged || x.TopologyReplaced), OnDiscoveryCompleted);
			PubSubEvents.EventAggregator.Subscribe<LinkAddedEvent>(x => x.Link.From.Chip.Port == _port, OnLinkAdded);
			// Removals are not filtered here; OnLinkRemoved ignores any link that has no view
			// model in the list.
			PubSubEvents.EventAggregator.Subscribe<LinkRemovedEvent>(OnLinkRemoved);
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the network links.
		/// </summary>
		/// <value>
		/// The links.
		/// </value>
		public System.Collections.ObjectModel.ObservableCollection<APhyLinkViewModel> Links
		{
			get { return _links; }
			set { SetProperty(ref _links, value); }
		}


		/// <summary>
		/// Hides the base IsEnabled and is true while the network has any APhy link.
		/// </summary>
		public new bool IsEnabled { get { return _port.Network.APhyLinks.Any(); } }
		public string BlockedMessage { get { return CommonStrings.DisableGuiMessage_FeatureIsNotSupported; } }

		public bool ShowUpLink
		{
			get { return _showUpLink; }
			set { SetProperty(ref _showUpLink, value); }
		}
	
		public ICommand ExpandAllCommand
		{
			get { return new RelayCommand(() => Expand()); }
		}

		public ICommand CollapseAllCommand
		{
			get { return new RelayCommand(() => Expand(false)); }
		}

		private void Expand(bool shouldExpand = true)
		{
			foreach (var link in Links)
				link.IsExpanded = shouldExpand;
		}
		#endregion

		void OnDiscoveryCompleted(NetworkDiscoveryCompletedEvent obj)
		{
			InvokeUI(() =>
            {
                RaisePropertyChanged(nameof(IsEnabled));
			    Refresh();
			});
		}
 
		void OnLinkAdded(LinkAddedEvent e)
		{
			InvokeUI(() =>
			{
				Links.Add(new APhyLinkViewModel(e.Link));
				// Re-sorting replaces Links with a new collection ordered by the source chip's
				// address text, so the setter raises a change for bindings.
				Links = Links.OrderBy(x => x.APhyLink.From.Chip.Address.ToString()).ToObservableCollection();
			});
		}

		void OnLinkRemoved(LinkRemovedEvent e)
		{
			// The lookup runs on the event's thread, and only the removal is sent to the UI
			// thread.
			var vm = Links.FirstOrDefault(x => x.APhyLink == e.Link);
			if (vm != null)
				InvokeUI(() => Links.Remove(vm));
		}
		public void Refresh()
		{
			// Executes each BIST link's RefreshCommand, passing the link itself as the parameter.
			foreach (var link in Links.SelectMany(x => x.APhyBistLinks))
				link.RefreshCommand.Execute(link);
		}
    }
}
