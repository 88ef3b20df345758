using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.IO;

namespace SelroVo.Net
{
    /// <summary>
    /// One download in the background; Completed tells the local file and how it ended.
    /// </summary>
    public class DownloadAsync
    {
        private readonly string _url;
        private readonly string _localFile;

        public event DownloadProgressChangedEventHandler Progress;

        public event EventHandler<DownloadCompletedEventArgs> Completed;

        /// <summary>
        /// The full address; the local file is given to StartDownload.
        /// </summary>
        public DownloadAsync(string url)
        {
            _url = url;
        }

        /// <summary>
        /// A release file: the web name is relative to the download folder of the releases, the
        /// local name to the installation cache.
        /// </summary>
        public DownloadAsync(string webFile, string localFile)
        {
            _url = Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), webFile);
            // With the url-only constructor _localFile stays null; use StartDownload(url,
            // localFile) then.
            _localFile = Path.Combine(Directories.GetInstallationCacheFolder(), localFile);
        }

        public void StartDownload()
        {
            StartDownload(_url, _localFile);
        }

        public void StartDownload(string url, string localFile)
        {
            try
            {
                Directories.CreateDirectory(Path.GetDirectoryName(localFile));
                // A local release folder gives a path, which Uri takes as a file address; such
                // files are copied instead of downloaded.
                Uri uri = new Uri(AlternateServer.Resolve(url));
                Logging.Default.Info("Download " + uri + " -> " + localFile);
                if (uri.IsFile)
                {
                    // Copies report Completed on a pool thread and never raise Progress.
                    Task.Run(() => CopyFile(uri.LocalPath, localFile));
                    return;
                }

                WebClient client = DownloadFunctions.CreateWebClient();
                // Only one client is held here; a second download replaces it, so only the latest
                // can be cancelled through CurrentWebClient.
                DownloadFunctions.CurrentWebClient = client;
                client.DownloadProgressChanged += (sender, e) => Progress?.Invoke(this, e);
                client.DownloadFileCompleted += (sender, e) =>
                {
                    // Cleared before Completed runs, so a handler that starts the next download
                    // keeps its own client set.
                    DownloadFunctions.CurrentWebClient = null;
                    client.Dispose();
                    OnCompleted(e, localFile);
                };
                client.DownloadFileAsync(uri, localFile);
            }
            catch (Exception ex)
            {
                Logging.Default.Error(ex);
                // Failures before the transfer starts are reported synchronously on the calling
                // thread, always as DownloadFailed, never as retry.
                Completed?.Invoke(this, new DownloadCompletedEventArgs(ActionResult.DownloadFailed, localFile, ex.Message));
            }
        }

        private void OnCompleted(AsyncCompletedEventArgs e, string localFile)
        {
            ActionResult result = ActionResult.Okay;
            string message = string.Empty;
            if (e.Cancelled)
            {
                result = ActionResult.CanceledByUser;
            }
            else if (e.Error != null)
            {
                // A refused file is gone for good; a broken connection may be tried again.
                WebException webError = e.Error as WebException;
                // ProtocolError means the server answered with an error status, so no retry. Other
                // WebException statuses such as timeouts get a retry. Errors that are not a
                // WebException count as failed.
                result = webError != null && webError.Status != WebExceptionStatus.ProtocolError ? ActionResult.DownloadFailedRetry : ActionResult.DownloadFailed;
                message = e.Error.Message;
                Logging.Default.Warning("Download " + localFile + ": " + message);
            }

            Completed?.Invoke(this, new DownloadCompletedEventArgs(result, localFile, message));
        }

        private void CopyFile(string source, string localFile)
        {
            try
            {
                // Overwrites the local file; a failed copy is never offered for retry.
                File.Copy(source, localFile, true);
                Completed?.Invoke(this, new DownloadCompletedEventArgs(ActionResult.Okay, localFile, string.Empty));
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("Copy " + source + ": " + ex.Message);
                Completed?.Invoke(this, new DownloadCompletedEventArgs(ActionResult.DownloadFailed, localFile, ex.Message));
            }
        }
    }
}
