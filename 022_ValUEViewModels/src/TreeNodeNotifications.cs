/*
 * Keeps a lock-guarded list of tree-node notifications. Callers add notifications, remove them by
 * type and tag, and read a snapshot sorted by severity. Each notification holds a severity, a
 * type, an optional message and a tag. Its display text is the explicit message, or else a fixed
 * text chosen by its type.
 */
namespace ValUE.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Business;

	public class TreeNodeNotificationCollection
	{
		private Object      _lock          = new Object();
		private List<TreeNodeNotification> _notifications = new List<TreeNodeNotification>();

		public TreeNodeNotification[] GetNotifications()
		{
			lock (_lock)
			{
				// Sorting and ToArray run inside the lock, so callers get a copy ordered from
				// highest severity value down, and later adds or removes don't change it.
				return _notifications.OrderByDescending(x => x.Severity).ToArray();
			}
		}

		public void Add(TreeNodeNotification notification)
		{
			lock (_lock)
			{
				_notifications.Add(notification);
			}
		}

		public void Remove(TreeNodeNotificationType type, Object tag)
		{
			lock (_lock)
			{
				// Loops over a copy because removing from the list while enumerating it would
				// throw. Every entry matching both type and tag is removed, not just the first.
				foreach (TreeNodeNotification n in _notifications.ToArray())
				{
					// The tag is compared with Object ==, which is reference equality, so an equal
					// but distinct tag object does not match.
					if (n.Type == type && n.Tag == tag)
					{
						_notifications.Remove(n);
					}
				}
			}
		}
	}

	public class TreeNodeNotification
	{
		public TreeNodeNotificationSeverity Severity { get; }

		public TreeNodeNotificationType Type { get; }

		public String Message { get; }

		public Object Tag { get; }

		public TreeNodeNotification(TreeNodeNotificationSeverity severity, TreeNodeNotificationType type, String message, Object tag)
		{
			Severity = severity;
			Type     = type;
			Message  = message;
			Tag      = tag;
		}

		public String GetEffectiveMessage()
		{
			// An explicit message, even an empty one, takes precedence over the type-based text.
			if (Message != null)
			{
				return Message;
			}

			switch (Type)
			{
				case TreeNodeNotificationType.TaskRunning:
					// For TaskRunning, the tag must be an ITask or the cast throws.
					return ((ITask)Tag).Name + " is running";
				case TreeNodeNotificationType.APhyHostStateIsNotOperational:
					return "Host state is not operational";
				case TreeNodeNotificationType.APhyDeviceIsInErrorState:
					return "Device is in Error state";
				case TreeNodeNotificationType.APhyDeviceHostSyncInconsistentState:
					return "Device-Host Sync inconsistent state";
				case TreeNodeNotificationType.APhyDeviceHostSyncErrorState:
					return "Device-Host Sync is in Error state";
				case TreeNodeNotificationType.APhyLoadDeviceTreeError:
					return "Failed to load device tree";
				case TreeNodeNotificationType.APhyControllerStatusLost:
					return "Controller status lost";
				case TreeNodeNotificationType.APhyChipTypeNone:
					return "Default chip type displayed due to unknown eFuse product code";
				default:
					// A type not handled here throws whenever no message was supplied.
					throw new Exception($"Unknown notification type: {Type}.");
			}
		}
	}
}
