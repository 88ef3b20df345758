using System.IO;
using System.Linq;
using SelroVo.Integrity.Cryptography;
using SelroVo.IO;

namespace SelroVo.Installation
{
    /// <summary>
    /// One file of a patch: Patchfile is its path inside the release folder, PatchFolder the
    /// patch (its folder in the patch cache of the release).
    /// </summary>
    public class PatchFile
    {
        private readonly string _releaseName;

        public string Patchfile;
        public string PatchFolder;

        internal PatchFile(string releaseName, string patchFolder, string patchfile)
        {
            _releaseName = releaseName;
            PatchFolder = patchFolder;
            Patchfile = patchfile;
        }

        public string GetDirAndFileName()
        {
            return Path.Combine(PatchFolder, Patchfile);
        }

        /// <summary>
        /// True when the installed file has the content of the patch file. Files below x86 belong
        /// to the side installation of the release.
        /// </summary>
        public bool SourceAndTargetFileMatching(bool x86)
        {
            string source = Path.Combine(Directories.GetZenneliaCachePath(), _releaseName, GetDirAndFileName());
            string target = Path.Combine(Directories.GetInstallationFolder(_releaseName), Patchfile);
            if (x86 && Zennelia.SideInstallation.GetSideInstallationsForReleaseName(_releaseName, out var sideInstallations) && sideInstallations.Any())
            {
                target = target.Replace("x86" + Path.DirectorySeparatorChar, "").Replace(_releaseName, sideInstallations.First());
            }

            return Crc32.TryGetCrc32ForFile(source, out string sourceCrc) && Crc32.TryGetCrc32ForFile(target, out string targetCrc) && sourceCrc == targetCrc;
        }
    }
}
