using System;
using System.IO;
using System.Threading.Tasks;
using SelroVo.IO;

namespace SelroVo.Net
{
    /// <summary>
    /// Downloads a zip and unpacks it into a sub-folder named after it, without a window.
    /// Finished gets status 0 when that folder exists already, 1 when unpacked, -1 on failure.
    /// </summary>
    public class DownloadUnpackNoUI
    {
        public DownloadUnpackNoUI(DownloadUnpackCompletedEventHandler finished)
        {
            Finished = finished;
        }

        public DownloadUnpackCompletedEventHandler Finished { get; set; }

        internal void Start(string url, string folder, bool background)
        {
            if (background)
            {
                // In the background Finished is raised on a pool thread.
                Task.Run(() => Run(url, folder));
            }
            else
            {
                Run(url, folder);
            }
        }

        private void Run(string url, string folder)
        {
            // Example: ".../ZenneliaData/DemoProjects.zip" gives zipName "DemoProjects.zip" and
            // target folder\DemoProjects. Without a separator the whole url is the name.
            string zipName = url.Substring(url.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            string targetFolder = Path.Combine(folder, Path.GetFileNameWithoutExtension(zipName));
            // An existing folder is never refreshed; it must be deleted for a new copy to be
            // unpacked.
            if (Directory.Exists(targetFolder))
            {
                Finished?.Invoke(this, new DownloadUnpackCompletedEventArgs(targetFolder, 0, targetFolder));
                return;
            }

            string zipFile = Path.Combine(Directories.GetTempPath(), zipName);
            try
            {
                // deleteExisting makes sure a stale zip left in the temp folder is not unpacked
                // after a failed download.
                DownloadFunctions.FileDownload(url, zipFile, true);
                if (!File.Exists(zipFile))
                {
                    Finished?.Invoke(this, new DownloadUnpackCompletedEventArgs("Download fehlgeschlagen: " + url, -1, targetFolder));
                    return;
                }

                System.IO.Compression.ZipFile.ExtractToDirectory(zipFile, targetFolder);
                Finished?.Invoke(this, new DownloadUnpackCompletedEventArgs(zipName + " -> " + targetFolder, 1, targetFolder));
            }
            catch (Exception ex)
            {
                Logging.Default.Error(ex);
                Finished?.Invoke(this, new DownloadUnpackCompletedEventArgs(ex.Message, -1, targetFolder));
            }
            finally
            {
                // The temp zip is removed in every case, also after a failed unpack.
                Files.DeleteFile(zipFile);
            }
        }
    }
}
