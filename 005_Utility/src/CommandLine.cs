using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Utility
{
    /// <summary>
    /// The process's arguments: switches "/Name", "-Name", "/Name:value" or "/Name=value" (names
    /// ignore case), and plain arguments such as a folder.
    /// </summary>
    public static class CommandLine
    {
        internal static string[] Args = Environment.GetCommandLineArgs().Skip(1).ToArray();

        static readonly char[] valueSeparators = { ':', '=' };

        // An existing folder such as /data, or a path such as /data/forex (a '/' in the name part), is a plain argument, not a switch.
        static bool IsSwitch(string arg) => (arg.StartsWith("/") || arg.StartsWith("-")) && !Directory.Exists(arg) && !arg.Substring(1).Split(valueSeparators, 2)[0].Contains('/');

        static IEnumerable<(string Name, string Value)> Switches =>
            Args.Where(IsSwitch).Select(arg => arg.Substring(1).Split(valueSeparators, 2)).Select(parts => (parts[0], parts.ElementAtOrDefault(1)));

        /// <summary>
        /// The first plain argument, else the current folder.
        /// </summary>
        public static string Current => Args.FirstOrDefault(arg => !IsSwitch(arg)) ?? Environment.CurrentDirectory;

        public static bool HasParam(string name) => Switches.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public static bool Has(string name) => HasParam(name);

        public static bool HasAny(params string[] names) => names.Any(HasParam);

        /// <summary>
        /// The value of the first switch with the name; null when it is absent or has no value.
        /// </summary>
        public static string GetParam(string name) => GetParams(name).FirstOrDefault();

        public static IEnumerable<string> GetParams(params string[] names) =>
            Switches.Where(s => names.Contains(s.Name, StringComparer.OrdinalIgnoreCase)).Select(s => s.Value);

        /// <summary>
        /// The values of the switches with the names, each split at ',' and ';'.
        /// </summary>
        public static IEnumerable<string> Values(params string[] names) =>
            GetParams(names).Where(v => v != null).SelectMany(v => v.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));

        /// <summary>
        /// "/Enterprise:true" or ":false"; null when not given as a value.
        /// </summary>
        public static bool? Enterprise => bool.TryParse(GetParam("Enterprise"), out var enterprise) ? enterprise : (bool?)null;
    }
}
