/*
 * Keeps the recent-script list as one newline-separated text, trimmed through the RecentScripts
 * setter.
 */
using System;
using System.Linq;

namespace Tools.Common.Settings
{
    /// <summary>
    /// The recently used script files, newest first, at most MaxCount, without duplicates (paths
    /// compared ignoring case).
    /// </summary>
    public class RecentScriptsSetting : Setting
    {
        public const int MaxCount = 10;

        public override Type ValueType => typeof(string[]);

        public override object ValueDefault => Array.Empty<string>();

        public string[] RecentScripts
        {
            get { return (string[])Value; }
            // Distinct keeps the first occurrence, so a path moved to the front drops its older
            // copy; Take then cuts the list to ten entries.
            set { SetValue(value.Distinct(StringComparer.OrdinalIgnoreCase).Take(MaxCount).ToArray()); }
        }

        public void AddRecentScript(params string[] paths)
        {
            // Adding B to [A, b] gives B, A, b, which trims to [B, A].
            RecentScripts = paths.Concat(RecentScripts).ToArray();
        }

        public override object Parse(string value) => value.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        public override string Save() => string.Join(Environment.NewLine, RecentScripts);
    }
}
