using System.IO;
using SelroVo.IO;

namespace SelroVo.Helper
{
    public static class Bautext
    {
        /// <summary>
        /// Text form of the system licence, written by LicenseFunctions.WriteZenneliaLicenseToAscii.
        /// </summary>
        private const string LicenceTextFile = "ZenneliaLicense.txt";

        /// <summary>
        /// Puts the text form of the system licence into the active release folder, where the
        /// specification text module reads it.
        /// </summary>
        public static void WriteLicenceFileToProgramDir()
        {
            string releaseFolder = Directories.GetInstalledReleaseFolder();
            if (string.IsNullOrEmpty(releaseFolder) || !Directory.Exists(releaseFolder))
            {
                return;
            }

            LicenseFunctions.WriteZenneliaLicenseToAscii();
            string licenceText = Path.Combine(LicenseFunctions.GetZenneliaLicenseTempPath(), LicenceTextFile);
            if (File.Exists(licenceText))
            {
                Files.CopyFile(licenceText, Path.Combine(releaseFolder, LicenceTextFile));
            }
        }
    }
}
