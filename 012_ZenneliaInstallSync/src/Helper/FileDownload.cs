using System;
using System.Collections.Generic;
using System.IO;

namespace Zennelia.InstallSync.Helper
{
    /// <summary>
    /// Blocking downloads for the sync worker. A failed download leaves no file behind; a package
    /// whose local copy matches the server's .hash is not downloaded again.
    /// </summary>
    public static class FileDownload
    {
        public static void DownloadSingleFile(Uri uri, string localFile, bool checkMd5, bool ignoreError)
        {
            // Skips the download when the local copy already matches the server's hash.
            if (checkMd5 && IsUnchanged(uri, localFile))
            {
                Logger.GetInstance().Log(Logger.LogType.INFO, "No different package found, skip download: " + uri);
                return;
            }

            // A failed download has already removed the file and logged the error (unless
            // ignoreError), so there is nothing left to check.
            if (!Download(uri, localFile, ignoreError))
            {
                return;
            }

            // A mismatch is only logged; the downloaded file stays.
            if (checkMd5 && !Common.Md5Matches(localFile, uri + ".hash", out _))
            {
                Logger.GetInstance().Log(Logger.LogType.WARNING, "MD5 mismatch: " + uri);
            }
        }

        public static void GetMultipleDownloads(Action<int, int> reportMultiple, Action<string, SyncProgress> reportError,
            string baseUrl, string outDir, List<string> relPaths)
        {
            for (int i = 0; i < relPaths.Count; i++)
            {
                // Blank entries are skipped but still counted in the progress.
                string relPath = relPaths[i].Trim();
                if (relPath.Length > 0)
                {
                    Uri uri = new Uri(baseUrl).Append(relPath);
                    string localFile = Path.Combine(outDir, relPath);
                    // Creates the subfolders of nested relative paths such as "a/b/c.zip".
                    Directory.CreateDirectory(Path.GetDirectoryName(localFile));

                    if (IsUnchanged(uri, localFile))
                    {
                        reportError(uri.ToString(), SyncProgress.SkipDownload);
                    }
                    else if (!Download(uri, localFile, false))
                    {
                        reportError(uri.ToString(), SyncProgress.FileNotFound);
                    }
                    else if (!Common.Md5Matches(localFile, uri + ".hash", out _))
                    {
                        Logger.GetInstance().Log(Logger.LogType.WARNING, "MD5 mismatch: " + uri);
                        // The file stays on disk, but IsUnchanged will not match it, so the next
                        // run downloads it again.
                        reportError(uri.ToString(), SyncProgress.Md5MissMatch);
                    }
                }
                // Called for every entry, including blank and failed ones, so the last call is
                // always (Count, Count).
                reportMultiple(relPaths.Count, i + 1);
            }
        }

        public static void DownloadSingleFileWithProgress(Action<double, double> report, Action<string, SyncProgress> reportError,
            Uri uri, string localFile)
        {
            if (IsUnchanged(uri, localFile))
            {
                reportError(uri.ToString(), SyncProgress.SkipDownload);
                return;
            }

            try
            {
                using (ZenneliaHttpClient client = new ZenneliaHttpClient())
                using (Stream source = client.OpenRead(uri))
                using (FileStream target = File.Create(localFile))
                {
                    // A missing Content-Length gives 0; the file is still downloaded, but no
                    // progress is reported.
                    double total = Convert.ToDouble(client.ResponseHeaders[System.Net.HttpResponseHeader.ContentLength] ?? "0");
                    byte[] buffer = new byte[81920];
                    double received = 0;
                    int lastPercent = -1;
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        received += read;
                        // Reports only when the whole percentage changes, so there are at most 101
                        // calls per file.
                        if (total > 0 && (int)(received / total * 100) != lastPercent)
                        {
                            lastPercent = (int)(received / total * 100);
                            report(total, received);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The using blocks have already closed the file, so the partial download can be
                // deleted and is never taken for a complete one.
                TryDelete(localFile);
                Logger.GetInstance().Log(Logger.LogType.ERROR, uri + ": " + e.Message);
                reportError(uri.ToString(), SyncProgress.FileNotFound);
            }
        }

        private static bool IsUnchanged(Uri uri, string localFile)
        {
            return File.Exists(localFile) && Common.Md5Matches(localFile, uri + ".hash", out _);
        }

        private static bool Download(Uri uri, string localFile, bool ignoreError)
        {
            try
            {
                using (ZenneliaHttpClient client = new ZenneliaHttpClient())
                {
                    client.DownloadFile(uri, localFile);
                }
                return true;
            }
            catch (Exception e)
            {
                TryDelete(localFile);
                // ignoreError only suppresses the log entry; the file is still removed and the
                // method returns false.
                if (!ignoreError)
                {
                    Logger.GetInstance().Log(Logger.LogType.ERROR, uri + ": " + e.Message);
                }
                return false;
            }
        }

        private static void TryDelete(string file)
        {
            try
            {
                // Deleting a file that does not exist does not throw.
                File.Delete(file);
            }
            catch (Exception)
            {
                // the file stays; the error is logged by the caller
            }
        }
    }
}
