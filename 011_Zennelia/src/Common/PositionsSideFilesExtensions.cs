using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zennelia.Types.Programs.Enumerations;

namespace Zennelia.Common
{
    /// <summary>
    /// Allows to get the filenames of side files that are included in the attachment of a position (and exist on the disk).
    /// </summary>
    public static class PositionsSideFilesExtensions
    {
        /// <summary>
        /// Only a single member maps to a file name; a combined or unknown value throws, so split
        /// combined flags with GetUniqueFlags first.
        /// </summary>
        public static string GetFileName(this PositionSideFiles files)
        {
            switch (files)
            {
                case PositionSideFiles.LoadComp:
                    return "0.loadcomp";
                case PositionSideFiles.OutCtrl:
                    return "0.outctrl";
                case PositionSideFiles.UserMat:
                    return "0.posmats.xml";
                case PositionSideFiles.Remarks:
                    return "0.remarks.xml";
                default:
                    throw new ArgumentException($"GetName requires a single valid enum member of PositionsSideFiles.");
            }
        }

        /// <summary>
        /// The directory is combined with the member's file name, so the same single-member rule
        /// applies.
        /// </summary>
        public static bool ExistsIn(this PositionSideFiles file, string directory)
        {
            string path = Path.Combine(directory, file.GetFileName());
            return File.Exists(path);
        }

        public static IEnumerable<PositionSideFiles> GetUniqueFlags(this PositionSideFiles @this)
        {
            // The flag climbs through powers of two as enum values are read in ascending order, so
            // each value is compared against the next power not below it.
            ulong flag = 0x1;

            // iterate over all enums, and returns them if they are flagged in \a thisvalue
            foreach (var value in Enum.GetValues(typeof(PositionSideFiles)).Cast<PositionSideFiles>())
            {
                ulong bits = Convert.ToUInt64(value);
                while (flag < bits)
                {
                    flag <<= 1;
                }

                // Only values that are exactly one bit pass, so zero and combined members are
                // never yielded, only those set in this value.
                if ((flag == bits) && @this.HasFlag(value))
                {
                    yield return value;
                }
            }
        }
    }
}
