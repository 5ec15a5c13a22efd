/*
 * A stoppable unit of work with an owner, name, service, enabled and running flags, optional
 * progress with details, and a callback for progress changes.
 */
using System;

namespace ValUE.Business
{
    public interface ITask
    {
        object Owner { get; }
        string Name { get; }
        bool IsService { get; }
        bool IsEnabled { get; }
        bool IsRunning { get; }
        byte? Progress { get; }
        string ProgressDetails { get; }

        Action<ITask> OnProgressChanged { get; set; }

        void Stop();
    }
}
