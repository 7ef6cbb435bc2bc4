using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace eTiling
{
    /// <summary>
    /// Makes a name unique among others by a number suffix: "a", "a-2", "a-3", ... The plain name
    /// counts as number 1.
    /// </summary>
    internal static class NameRepeatCanceller
    {
        private static readonly Regex Numbered = new Regex(@"^(.*)-(\d+)$");

        /// <summary>The name itself when it is free, else its base with the next free number.</summary>
        public static string CancelRepeat(string name, string[] names)
        {
            if (!IsRepeats(name, names))
            {
                return name;
            }
            return FindBaseName(name, names) + "-" + GetNextNumber(name, names);
        }

        public static bool IsRepeats(string name, string[] names)
        {
            return names.Contains(name);
        }

        /// <summary>The name without its number suffix when the plain name is among names.</summary>
        public static string FindBaseName(string name, string[] names)
        {
            Match m = Numbered.Match(name);
            return (m.Success && names.Contains(m.Groups[1].Value)) ? m.Groups[1].Value : name;
        }

        /// <summary>One past the highest number in use for the name's base.</summary>
        public static int GetNextNumber(string name, string[] names)
        {
            string baseName = FindBaseName(name, names);
            return names.Where(n => FindBaseName(n, names) == baseName).Select(GetNumber).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>The number suffix, 1 for a name without one.</summary>
        public static int GetNumber(string name)
        {
            Match m = Numbered.Match(name);
            return m.Success ? int.Parse(m.Groups[2].Value) : 1;
        }
    }
}
