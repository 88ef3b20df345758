using System.Diagnostics;
using System.IO;
using Zennelia.Common;
using Zennelia.Security;

namespace Zennelia.Licensing.Helper
{
    internal static class Tools
    {
        /// <summary>
        /// Name of the program in the program list; the key itself when unknown.
        /// </summary>
        internal static string GetProgramNameByProgramKey(this int programKey)
        {
            // An unknown key or an empty name falls back to the number, e.g. 42 gives "42".
            var name = ProgramList.Instance[programKey]?.Name;
            return string.IsNullOrEmpty(name) ? programKey.ToString() : name;
        }

        internal static bool HasRunningInstance(int programKey)
        {
            return GetRunningInstanceCount(programKey) > 0;
        }

        internal static bool HasMultipleRunningInstances(int programKey)
        {
            // Used to tell whether another instance besides the current one is running.
            return GetRunningInstanceCount(programKey) > 1;
        }

        internal static NewLicenseMethod GetLicenceMethod()
        {
            return Zennelia.Licensing.Common.Tools.GetLicenseData(true).NewLicenseMethod;
        }

        /// <summary>
        /// Counts processes by executable file name without extension, so any process with that
        /// name counts, wherever it runs from. The count is 0 when the program or its path is
        /// unknown.
        /// </summary>
        private static int GetRunningInstanceCount(int programKey)
        {
            var exePath = ProgramList.Instance[programKey]?.ExePath;
            return string.IsNullOrEmpty(exePath) ? 0 : Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath)).Length;
        }
    }
}
