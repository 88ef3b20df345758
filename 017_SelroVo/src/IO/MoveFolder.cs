using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SelroVo.Helper;
using SelroVo.Logging;

namespace SelroVo.IO
{
    /// <summary>
    /// Copies an unpacked release from the installation cache into its release folder in the
    /// background, reporting each top-level entry.
    /// </summary>
    public class MoveFolder
    {
        private const string FolderZenneliaData = "ZenneliaData";
        /// <summary>
        /// Compared against the upper-cased name, so "helpdeu" matches too.
        /// </summary>
        private static readonly string[] HelpFolderEndings = { "DEU", "ENG" };

        private readonly string _releaseName;
        private readonly string _releaseFolder;
        private readonly MoveFolderProgressHandler _progress;
        private readonly MoveFolderCompletedHandler _completed;
        private readonly bool _doNotCopyZenneliaData;
        private readonly bool _copyOnlyHelpFiles;

        /// <summary>
        /// doNotCopyZenneliaData leaves out the release's ZenneliaData folder; copyOnlyHelpFiles
        /// copies only the help folders (names ending in DEU or ENG).
        /// </summary>
        public MoveFolder(string releaseName, string releaseFolder, MoveFolderProgressHandler progress, MoveFolderCompletedHandler completed,
                          bool doNotCopyZenneliaData = false, bool copyOnlyHelpFiles = false)
        {
            _releaseName = releaseName;
            _releaseFolder = releaseFolder;
            _progress = progress;
            _completed = completed;
            _doNotCopyZenneliaData = doNotCopyZenneliaData;
            _copyOnlyHelpFiles = copyOnlyHelpFiles;
        }

        /// <summary>
        /// As administrator the users get modify rights on the release folder afterwards.
        /// </summary>
        public void DoCopy(bool isAdmin)
        {
            // _completed fires exactly once, after success or failure. On failure a progress
            // message with the error comes first.
            Task.Run(() =>
            {
                try
                {
                    Copy();
                    if (isAdmin)
                    {
                        // Rights are only applied after a copy that did not throw.
                        AccessRights.ApplyToAllFoldersAndFiles(_releaseFolder);
                    }
                }
                catch (Exception ex)
                {
                    Default.Error(ex);
                    // The error reaches the caller only as a progress message.
                    _progress?.Invoke(this, new MoveFolderProgressEventArgs(ex.Message));
                }
                finally
                {
                    _completed?.Invoke();
                }
            });
        }

        private void Copy()
        {
            // The release sub-folder itself is not created here, so a missing one throws instead
            // of copying nothing.
            string source = Path.Combine(Directories.GetInstallationCacheFolder(), _releaseName);
            if (!Directory.Exists(source))
            {
                throw new DirectoryNotFoundException(source);
            }

            Directory.CreateDirectory(_releaseFolder);
            foreach (string entry in Directory.GetFileSystemEntries(source))
            {
                string name = Path.GetFileName(entry);
                bool isFolder = Directory.Exists(entry);
                // With copyOnlyHelpFiles, all top-level files and every folder not ending in DEU
                // or ENG are skipped.
                if (_copyOnlyHelpFiles && (!isFolder || !HelpFolderEndings.Any(e => name.ToUpperInvariant().EndsWith(e))))
                {
                    continue;
                }

                if (_doNotCopyZenneliaData && isFolder && string.Equals(name, FolderZenneliaData, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string target = Path.Combine(_releaseFolder, name);
                // Reported before the copy, once per top-level entry. There is no percentage.
                _progress?.Invoke(this, new MoveFolderProgressEventArgs(entry + " -> " + target));
                if (isFolder)
                {
                    CopyDirectory(entry, target);
                }
                else
                {
                    File.Copy(entry, target, true);
                }
            }
        }

        /// <summary>
        /// Files in the target that are missing in the source stay. Same-named files are
        /// overwritten.
        /// </summary>
        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
