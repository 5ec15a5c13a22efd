/*
 * Parses the version text an app reports into three numbers and orders versions by those numbers
 * alone. Checks such as IsGE and IsMultiCluster compare against the named versions below, and the
 * raw text is kept only for display.
 */
using System;
using System.Text.RegularExpressions;

namespace Privito.Abstractions
{
    /// <summary>
    /// Version of the A-PHY host app, read from the text the app reports ("2.0.15", "v3.5.2-rc1"):
    /// the first three dotted numbers count; text without them gives Empty.
    /// </summary>
    public struct APhyAppVersion : IComparable<APhyAppVersion>
    {
        /// <summary>
        /// The pattern is not anchored, so the first three dotted numbers anywhere in the text
        /// match: "v3.5.2-rc1" gives 3, 5, 2, and the suffix is ignored.
        /// </summary>
        static readonly Regex _regex = new Regex(@"(\d+)\.(\d+)\.(\d+)");

        public static readonly APhyAppVersion Empty = new APhyAppVersion();
        public static readonly APhyAppVersion App_2_0_10 = new APhyAppVersion("2.0.10");
        public static readonly APhyAppVersion App_2_0_15 = new APhyAppVersion("2.0.15");
        public static readonly APhyAppVersion App_2_0_18 = new APhyAppVersion("2.0.18");
        public static readonly APhyAppVersion App_3_5_0 = new APhyAppVersion("3.5.0");
        public static readonly APhyAppVersion App_3_5_2 = new APhyAppVersion("3.5.2");

        public APhyAppVersion(string text)
        {
            Text = text;
            // Null text is matched as an empty string, so it yields 0.0.0 instead of throwing,
            // while Text stays null.
            var match = _regex.Match(text ?? string.Empty);
            Major = match.Success ? int.Parse(match.Groups[1].Value) : 0;
            Minor = match.Success ? int.Parse(match.Groups[2].Value) : 0;
            Patch = match.Success ? int.Parse(match.Groups[3].Value) : 0;
        }

        public string Text { get; }
        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }

        public bool IsGE(int major, int minor, int patch) =>
            CompareTo(new APhyAppVersion($"{major}.{minor}.{patch}")) >= 0;

        /// <summary>
        /// Apps from 3.5.0 on run one app per cluster.
        /// </summary>
        public bool IsMultiCluster() => this >= App_3_5_0;

        /// <summary>
        /// Compares major, then minor, then patch as integers, and Text plays no part, so
        /// "v3.5.2-rc1" equals App_3_5_2 and 2.0.10 sorts above 2.0.9.
        /// </summary>
        public int CompareTo(APhyAppVersion other)
        {
            if (Major != other.Major) return Major.CompareTo(other.Major);
            if (Minor != other.Minor) return Minor.CompareTo(other.Minor);
            return Patch.CompareTo(other.Patch);
        }

        public static bool operator >=(APhyAppVersion a, APhyAppVersion b) => a.CompareTo(b) >= 0;
        public static bool operator <=(APhyAppVersion a, APhyAppVersion b) => a.CompareTo(b) <= 0;

        /// <summary>
        /// Empty has null Text and prints "0.0.0"; any other version prints the text it was built
        /// from.
        /// </summary>
        public override string ToString() => Text ?? $"{Major}.{Minor}.{Patch}";
    }
}
