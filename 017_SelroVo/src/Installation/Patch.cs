using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SelroVo.Installation
{
    /// <summary>
    /// A downloaded patch zip and the folder it is unpacked into (named after the patch, inside
    /// the patch cache folder of its release).
    /// </summary>
    public class Patch
    {
        private readonly string _folder;

        public Patch(string zipFile, string folder)
        {
            PatchZipFileName = zipFile;
            _folder = folder;
        }

        public string PatchZipFileName { get; }

        /// <summary>
        /// The number at the end of the patch name, e.g. 3 for "Patch03"; 0 without one.
        /// </summary>
        public int PatchIndex()
        {
            string name = Path.GetFileNameWithoutExtension(PatchZipFileName);
            string digits = new string(name.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            return int.TryParse(digits, out int index) ? index : 0;
        }

        /// <summary>
        /// The files of the unpacked patch, in the order of their paths.
        /// </summary>
        public List<PatchFile> Filelist()
        {
            if (!Directory.Exists(_folder))
            {
                return new List<PatchFile>();
            }

            string release = Path.GetFileName(Path.GetDirectoryName(PatchZipFileName));
            return Directory.GetFiles(_folder, "*", SearchOption.AllDirectories)
                            .Select(f => f.Substring(_folder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                            .OrderBy(f => f, System.StringComparer.OrdinalIgnoreCase)
                            .Select(f => new PatchFile(release, Path.GetFileName(_folder), f))
                            .ToList();
        }

        public void Unzip()
        {
            Directory.CreateDirectory(_folder);
            using (ZipArchive archive = ZipFile.OpenRead(PatchZipFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries.Where(e => !e.FullName.EndsWith("/") && !e.FullName.EndsWith("\\")))
                {
                    string target = Path.Combine(_folder, entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
