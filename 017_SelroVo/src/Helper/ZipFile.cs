using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace SelroVo.Helper
{
    /// <summary>
    /// Unpacks a zip file in the background and reports each file in percent of all files.
    /// </summary>
    public class ZipFile
    {
        private readonly string _zipFile;
        private readonly bool _unpackToRelease;

        public event EventHandler<UnpackProgressEventargs> OnUnpackProgress;

        public event EventHandler<UnpackCompletedEventargs> OnUnpackCompleted;

        public ZipFile(string zipFile) : this(zipFile, false)
        {
        }

        /// <summary>
        /// With unpackToRelease the files are unpacked into an existing release folder and
        /// replace the files there; otherwise existing files are kept.
        /// </summary>
        public ZipFile(string zipFile, bool unpackToRelease)
        {
            _zipFile = zipFile;
            _unpackToRelease = unpackToRelease;
        }

        /// <summary>
        /// Relative paths of the files in the zip (folders left out).
        /// </summary>
        public IEnumerable<string> GetFiles()
        {
            using (ZipArchive archive = new ZipArchive(File.OpenRead(_zipFile), ZipArchiveMode.Read))
            {
                return archive.Entries.Where(e => !IsFolder(e)).Select(e => GetRelativePath(e)).ToList();
            }
        }

        public void UnzipAsync(string destinationFolder)
        {
            Task.Run(() => Unzip(destinationFolder));
        }

        private void Unzip(string destinationFolder)
        {
            try
            {
                using (ZipArchive archive = new ZipArchive(File.OpenRead(_zipFile), ZipArchiveMode.Read))
                {
                    List<ZipArchiveEntry> files = archive.Entries.Where(e => !IsFolder(e)).ToList();
                    for (int i = 0; i < files.Count; i++)
                    {
                        string target = Path.Combine(destinationFolder, GetRelativePath(files[i]));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (_unpackToRelease || !File.Exists(target))
                        {
                            files[i].ExtractToFile(target, true);
                        }

                        OnUnpackProgress?.Invoke(this, new UnpackProgressEventargs((i + 1) * 100 / files.Count, target));
                    }
                }

                OnUnpackCompleted?.Invoke(this, new UnpackCompletedEventargs(true, Path.GetFileName(_zipFile) + " -> " + destinationFolder, destinationFolder, _zipFile));
            }
            catch (Exception ex)
            {
                Logging.Default.Error("Unzip " + _zipFile + ": " + ex.Message);
                OnUnpackCompleted?.Invoke(this, new UnpackCompletedEventargs(false, ex.Message, destinationFolder, _zipFile));
            }
        }

        private static bool IsFolder(ZipArchiveEntry entry)
        {
            return entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");
        }

        /// <summary>
        /// Zips made on Windows may separate folders with '\'.
        /// </summary>
        private static string GetRelativePath(ZipArchiveEntry entry)
        {
            return entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
