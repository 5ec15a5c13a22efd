/*
 * Rewrites the machine-level PATH from two arguments: it drops every entry containing a substring
 * and puts a new folder first. Main reads PATH, stops early if the folder is already an exact
 * entry, builds the new list, prints the old and new values, then writes the result to the process
 * and machine targets. AddToEnvironmentVariable is a separate helper that only appends.
 */
using System;
using System.Collections.Generic;

namespace AddToPath
{
    internal class Program
    {
        /// <summary>
        /// Appends newValue unless it is already an exact entry. A ';' is added only when the old
        /// value is non-empty and lacks a trailing one, so "C:\a" becomes "C:\a;C:\b" and ""
        /// becomes "C:\b".
        /// </summary>
        private static void AddToEnvironmentVariable(string variable,string newValue, EnvironmentVariableTarget target)
        {
            var envValue = Environment.GetEnvironmentVariable(variable, target) ?? string.Empty;
            if (Array.IndexOf(envValue.Split(';'), newValue) >= 0)
                return;
           
            var builder = new System.Text.StringBuilder(envValue);
            if (envValue != string.Empty && !envValue.EndsWith(";"))
                builder.Append(";");
            builder.Append(newValue);
            var newValueContainer = builder.ToString();

            // The process copy is written first; the second write is skipped when target is
            // already Process.
            Environment.SetEnvironmentVariable(variable, newValueContainer, EnvironmentVariableTarget.Process);
            if (target != EnvironmentVariableTarget.Process)
                Environment.SetEnvironmentVariable(variable, newValueContainer, target);
        }

        private static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: {0} PathToDel PathToAdd", AppDomain.CurrentDomain.FriendlyName);
                Console.WriteLine(
                    "PathToDel - substring to find and remove from path. The whole path containing the substring will be removed from PATH");
                Console.WriteLine(
                    "PathToAdd - new path to add. 'CurrentFolder' (no apsotroph) takes current executable folder.");
                return;
            }

            var target = EnvironmentVariableTarget.Machine;

            // check cureent
            var newFolder = args[1];
            // The keyword is matched case-insensitively and replaced by the executable's base
            // directory.
            if (newFolder.ToLower() == "currentfolder")
            {
                newFolder = AppDomain.CurrentDomain.BaseDirectory;
                Console.WriteLine("Current Folder: {0}", newFolder);
            }
            var newPath = new List<string>();

            var envValue = Environment.GetEnvironmentVariable("PATH", target) ?? string.Empty;
            Console.WriteLine("Old path:\n" + envValue);
            // This check is case-sensitive and by whole entry, unlike the removal below, so a folder
            // that differs only in case counts as new.
            if (Array.IndexOf(envValue.Split(';'), newFolder) >= 0)
            {
                Console.WriteLine("New folder: {0} already exist in path.", newFolder);
                return;
            }

            // The new folder goes first, ahead of every kept entry, and it is never filtered by
            // the removal loop.
            newPath.Add(newFolder);

            var pathes = envValue.Split(';');
            for (var i = 0; i < pathes.Length; i++)
            {
                // Matching ignores case, and an empty args[0] matches every entry, which leaves
                // only the new folder. Empty entries from ";;" are kept unless they match.
                if (!pathes[i].ToLower().Contains(args[0].ToLower()))
                {
                    newPath.Add(pathes[i]);
                }
            }
            var newEnvValue = String.Join(";", newPath);
            Console.WriteLine("\nNew path:");
            Console.WriteLine(newEnvValue);

            Environment.SetEnvironmentVariable("PATH", newEnvValue, EnvironmentVariableTarget.Process);
            if (target != EnvironmentVariableTarget.Process)
                Environment.SetEnvironmentVariable("PATH", newEnvValue, target);
        }
    }
}
