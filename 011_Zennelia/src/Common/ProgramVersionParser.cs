using System;

namespace Zennelia.Common
{
    /// <summary>
    /// Parses program versions written as "year/revision", e.g. "24/1" (year 2024, revision 1).
    /// </summary>
    public static class ProgramVersionParser
    {
        public static int ParseYear(string version)
        {
            int year = int.Parse(Split(version)[0]);
            // Two-digit years are read as 20xx: "24" gives 2024, while "2024" stays 2024.
            return year < 100 ? year + 2000 : year;
        }

        public static int ParseRevision(string version)
        {
            return int.Parse(Split(version)[1]);
        }

        private static string[] Split(string version)
        {
            // Null is treated as empty and fails the two-part check. Parts that are not numbers
            // throw from int.Parse.
            var parts = (version ?? "").Split('/');
            if (parts.Length != 2)
            {
                throw new FormatException("Invalid program version " + version);
            }
            return parts;
        }
    }
}
