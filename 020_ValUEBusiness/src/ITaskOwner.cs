/*
 * A node in a tree of task owners, listing its own tasks and its children.
 */
using System.Collections.Generic;

namespace ValUE.Business
{
    public interface ITaskOwner
    {
        IEnumerable<ITask> Tasks { get; }
        IEnumerable<ITaskOwner> Children { get; }
    }
}
