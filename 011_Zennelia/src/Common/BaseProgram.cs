using System.IO;
using System.Linq;
using Zennelia.Security;

namespace Zennelia.Common
{
    /// <summary>
    /// A program of the catalogue (see ProgramList).
    /// </summary>
    public class BaseProgram
    {
        public int Key { get; internal set; }

        public string Name { get; internal set; }

        /// <summary>
        /// Version as "year/revision", e.g. "24/1".
        /// </summary>
        public string Version { get; internal set; }

        public int Year { get; internal set; }

        public int Revision { get; internal set; }

        /// <summary>
        /// Full path of the program file.
        /// </summary>
        public string ExePath { get; internal set; }

        /// <summary>
        /// True when the program file exists on this machine.
        /// </summary>
        public bool CanStart => !string.IsNullOrEmpty(ExePath) && File.Exists(ExePath);

        /// <summary>
        /// True when the system licence holds this program.
        /// </summary>
        public bool IsLicensed => LicenseData.Instance.GetLicenses().Any(c => c.Key == Key);

        public int[] CompatibleProgs { get; set; } = new int[0];

        public int[] AlternativeProgs { get; set; } = new int[0];

        public int DefaultKey { get; set; }
    }

    /// <summary>
    /// A program of the DC family.
    /// </summary>
    public class DCProgram : BaseProgram
    {
    }
}
