/*
 * Turns a task's lifecycle into log lines and events. Each Log method writes a TaskFormatter
 * message to the log that GetPortName picks. Each Publish method sends a task event through the
 * shared Privito event aggregator.
 */
using System;
using ValUE.Common.Logging;
using PubSubEvents = Privito.Common.PubSubEvents;

namespace ValUE.Business
{
    /// <summary>
    /// Logs a task's life (to the log of its chip's or port's port) and publishes its events.
    /// </summary>
    public static class ITaskExtensions
    {
        public static void LogStarted(this ITask task) => task.LogAction("started");

        public static void LogStopped(this ITask task) => task.LogAction("stopped");

        public static void LogCompleted(this ITask task) => task.LogAction("completed");

        public static void LogFailed(this ITask task, Exception error)
        {
            // Only a Chip owner reaches the formatter; any other owner is passed to it as null by
            // the as-cast.
            Logs.Get(GetPortName(task)).Error(TaskFormatter.FormatMessage(task.Owner as Chip, task.Name, "failed"), error);
        }

        public static void LogAction(this ITask task, string action)
        {
            Logs.Get(GetPortName(task)).Info(TaskFormatter.FormatMessage(task.Owner as Chip, task.Name, action));
        }

        public static void PublishStarted(this ITask task) => PubSubEvents.EventAggregator.Publish(new TaskStartedEvent(task));

        public static void PublishFinished(this ITask task) => PubSubEvents.EventAggregator.Publish(new TaskFinishedEvent(task));

        public static void PublishProgressChanged(this ITask task) => PubSubEvents.EventAggregator.Publish(new TaskProgressChangedEvent(task));

        private static string GetPortName(ITask task)
        {
            // The log follows the owner. A chip uses its port name, or the default log when that
            // is null. A port uses its own name. Any other owner, including null, falls to the
            // default log, since type patterns never match null.
            switch (task.Owner)
            {
                case Chip chip:
                    return chip.PortName ?? Logs.DefaultLogName;
                case Port port:
                    return port.Name;
                default:
                    return Logs.DefaultLogName;
            }
        }
    }
}
