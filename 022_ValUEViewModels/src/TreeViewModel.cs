/*
 * Holds the root nodes of a tree view and the selected node. It exposes the selected node's
 * content, controls, name, status and discovery details as bindable properties. The static
 * InitAction fills Nodes during construction, before the first root node is selected. Changing the
 * selection raises change notifications for all these derived properties. Setting-change events
 * for the baud-rate list or I2C bit rate refresh the discovery details, and chip-changed events
 * refresh the name and status while a chip node is selected.
 */
namespace ValUE.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Business;
	using PubSubEvents = Privito.Common.PubSubEvents;
	using Tools.Mvvm;

	public class TreeViewModel : ViewModelBase
	{
		/// <summary>
		/// Runs in every constructor before the selection is made, so it must populate Nodes for a
		/// first node to be selected. When null, the tree starts empty with no selection.
		/// </summary>
		public static Action<TreeViewModel> InitAction    { get; set; }

		private Boolean             _isExpanded   = true;
		private TreeNodeViewModel _selectedNode = null;

		public ObservableCollection<TreeNodeViewModel> Nodes { get; } = new ObservableCollection<TreeNodeViewModel>();

		public TreeViewModel()
		{
			InitAction?.Invoke(this);

			// Assigns through the setter, so the selection notifications fire when a first node
			// exists.
			SelectedNode = Nodes.FirstOrDefault();

			// Subscribe for changed events which might concern the discovery process.
			PubSubEvents.EventAggregator.Subscribe<Tools.Common.Settings.SettingChangedEvent>(e => e.Name == "UartBaudRateStandardList" || e.Name == "I2cBitRate", e => HandleDiscoverySettingsChanged());

			// Subscribe for chip changed events so the name and the status of the selected node up in the tree view can be updated.
			PubSubEvents.EventAggregator.Subscribe<ChipChangedEvent>(e => HandleChipChanged());
		}

		public Boolean IsExpanded
		{
			get { return _isExpanded; }
			set { SetProperty(ref _isExpanded, value); }
		}

		public TreeNodeViewModel SelectedNode
		{
			get { return _selectedNode; }

			set
			{
				// SetProperty returns true only when the value actually changed, so reassigning
				// the same node raises nothing. Call NotifySelectionChanged directly to force a
				// refresh.
				if (SetProperty(ref _selectedNode, value))
				{
					NotifySelectionChanged();
				}
			}
		}

		/// <summary>
		/// These pass-through properties have no backing fields, so a change in them reaches the
		/// view only when its name is raised, as in NotifySelectionChanged. With no selection they
		/// yield null, or false for IsChipSelected.
		/// </summary>
		public Object SelectedNodeInfoContent => _selectedNode?.InfoContent;

		public Object SelectedNodeInfoControl => _selectedNode?.InfoControl;

		public Object SelectedNodeActionContent => _selectedNode?.ActionContent;

		public Object SelectedNodeActionControl => _selectedNode?.ActionControl;

		public Boolean IsChipSelected => _selectedNode?.IsChip ?? false;

		public String SelectedNodeDiscoveryDetails => _selectedNode?.DiscoveryDetails;

		public string SelectedNodeName => _selectedNode?.Name;

		public string SelectedNodeStatus => _selectedNode?.Status;

		public TreeNodeViewModel FindNodeByEntity(Object entity)
		{
			// Returns the first match in pre-order, or null when no node wraps the entity.
			return FilterNodes(x => x.EntityObject == entity).FirstOrDefault();
		}

		public IEnumerable<TNode> FindNodesOfType<TNode>() where TNode : TreeNodeViewModel
		{
			// The predicate guarantees each result is a TNode, so the cast cannot fail.
			return FilterNodes(x => x is TNode).Select(x => (TNode)x);
		}

		private IEnumerable<TreeNodeViewModel> FilterNodes(Func<TreeNodeViewModel, Boolean> matches)
		{
			var results = new List<TreeNodeViewModel>();

			FilterNodesRecursive(matches, Nodes, results);

			return results;
		}

		/// <summary>
		/// Walks depth-first in pre-order: each node is tested before its descendants, and siblings
		/// are visited in collection order.
		/// </summary>
		private void FilterNodesRecursive(Func<TreeNodeViewModel, Boolean> matches, IEnumerable<TreeNodeViewModel> nodes, List<TreeNodeViewModel> results)
		{
			foreach (TreeNodeViewModel child in nodes)
			{
				if (matches(child))
				{
					results.Add(child);
				}
				if (child.Children.Any())
				{
					FilterNodesRecursive(matches, child.Children, results);
				}
			}
		}

		public void NotifySelectionChanged()
		{
			RaisePropertyChanged(nameof(SelectedNodeInfoContent));
			RaisePropertyChanged(nameof(SelectedNodeInfoControl));
			RaisePropertyChanged(nameof(SelectedNodeActionContent));
			RaisePropertyChanged(nameof(SelectedNodeActionControl));
			RaisePropertyChanged(nameof(IsChipSelected));
			RaisePropertyChanged(nameof(SelectedNodeDiscoveryDetails));
			RaisePropertyChanged(nameof(SelectedNodeName));
			RaisePropertyChanged(nameof(SelectedNodeStatus));
		}

		private void HandleDiscoverySettingsChanged()
		{
			RaisePropertyChanged(nameof(SelectedNodeDiscoveryDetails));
		}

		private void HandleChipChanged()
		{
			// Name and status are refreshed only when the selected node is a chip; other
			// selections ignore the event.
			if (IsChipSelected)
			{
				RaisePropertyChanged(nameof(SelectedNodeName));
				RaisePropertyChanged(nameof(SelectedNodeStatus));
			}
		}
	}
}
