/*
 * Builds and appends a command-line argument that lists a position's side files found in a
 * directory. IncludeFiles supplies a disk-existence check to CreateIncludeFileArgs, which joins
 * the directory and each flagged, existing file name into one quoted " /i" argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Zennelia.Types.Programs.Enumerations;

namespace Zennelia.Common
{
    /// <summary>
    /// Standardizes how stock file type are appended when starting a graphical shape.
    /// </summary>
    public static class ProcessStartInfoExtensions
    {
        public static void IncludeFiles(this ProcessStartInfo @this, string directory, PositionSideFiles sideFiles)
        {
            // Example: directory C:\p with LoadComp and Remarks flagged and both present appends `
            // /i "C:\p;0.loadcomp;0.remarks.xml"`. If neither is present, an empty string is
            // appended and Arguments stays as it was.
            string argument = CreateIncludeFileArgs(directory, sideFiles, filename => File.Exists(Path.Combine(directory, filename)));
            @this.Arguments += argument;
        }

        internal static string CreateIncludeFileArgs(string directory, PositionSideFiles sideFiles, Func<string, bool> checkFile)
        {
            var sb = new StringBuilder();

            bool anyAdded = false;

            // Local function to handle logic and reduce code duplication
            void addIfExists(string filename)
            {
                if (checkFile(filename))
                {
                    sb.Append(";" + filename);
                    anyAdded = true;
                }
            }

            // /i = includes a file
            sb.Append(" /i \"" + directory);

            // Each single flag set in sideFiles is checked once, in enum value order.
            foreach (var flag in sideFiles.GetUniqueFlags())
            {
                addIfExists(flag.GetFileName());
            }

            // The prefix already in sb is discarded when no file matched, so no bare " /i" is ever
            // emitted.
            if (!anyAdded)
            {
                return "";
            }

            sb.Append("\"");
            return sb.ToString();
        }
    }
}
