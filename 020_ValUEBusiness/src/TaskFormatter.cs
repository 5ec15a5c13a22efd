/*
 * Builds one-line progress messages from a task and an action, with the chip's full name in front
 * when there is one.
 */
using Privito.Discovering;
using System;

namespace ValUE.Business
{
    public static class TaskFormatter
    {
        public static string FormatMessage(Chip chip, string task, string action)
        {
            return FormatMessage(chip?.FullName, task, action);
        }

        private static string FormatMessage(string device, string task, string action)
        {
            // A null chip or a blank name drops the prefix, so task Erase and action done give
            // Erase done.
            if (!String.IsNullOrWhiteSpace(device))
            {
                return "Device " + device + ": " + task + " " + action + ".";
            }
            else
            {
                return task + " " + action + ".";
            }
        }
    }
}
