/*
 * Extension methods that walk an ITaskOwner and its Children: one reports any running non-service
 * task, the other stops every running task, services included.
 */
namespace ValUE.Business
{
	public static class ITaskOwnerExtensions
	{
		public static bool HasRunningTasks(this ITaskOwner owner, bool recursive = true)
		{
			foreach (ITask task in owner.Tasks)
			{
				if (task.IsRunning && !task.IsService)
				{
					return true;
				}
			}
			if (recursive)
			{
				foreach (ITaskOwner child in owner.Children)
				{
					// Children use the default recursive value, so the flag limits only the top
					// level.
					if (child.HasRunningTasks())
					{
						return true;
					}
				}
			}
			return false;
		}

		public static void StopTasks(this ITaskOwner owner, bool recursive = true)
		{
			foreach (ITask item in System.Linq.Enumerable.Where(owner.Tasks, (ITask x) => x != null && x.IsRunning))
			{
				item.Stop();
			}
			if (recursive)
			{
				foreach (ITaskOwner child in owner.Children)
				{
					child.StopTasks();
				}
			}
		}
	}
}
