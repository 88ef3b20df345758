/*
 * Downloads an installation set from a base URL into a sync directory on a BackgroundWorker and
 * reports each stage through the ProgressChanged and Completed events. A remote download list
 * drives the run: its first entry names the label file whose first line becomes the release
 * version, and later entries are format strings filled with that version. Entries two to four are
 * handled as the setup, patch and component stages, and the rest as plain files. A side release
 * label may then trigger a second list. Local paths go through CombineInSyncDir, which rejects
 * anything resolving outside the sync directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Zennelia.InstallSync.Helper;
using Microsoft.Win32;

namespace Zennelia.InstallSync
{
    public class Syncer
    {
        public const string KeySoftware = @"Software";
        public const string KeyZennelia = @"Software\Valsatec + Beldevan GmbH";

        /// <summary>
        /// Read under HKEY_CURRENT_USER in the 32-bit registry view to look up the internal-mode
        /// flag.
        /// </summary>
        public const string KeyZenneliaGlobals = KeyZennelia + @"\Globals";

        /// <summary>
        /// The same name is used for the remote list and its local copy.
        /// </summary>
        private string _filesListFileName = @"Zennelia.InstallSync_downloadlist.txt";

        private readonly string _filesListSideReleaseFileName = @"Zennelia.InstallSync_downloadlist_siderelease.txt";

        private readonly string _baseSyncUrl;
        private string _releaseVersion;
        private string _sideReleaseVersion;
        private string[] _filesList;

        /// <summary>
        /// _syncDir and _logger are static, so constructing another Syncer repoints them for every
        /// instance, including a worker that is already running.
        /// </summary>
        private static string _syncDir;

        /// <summary>
        /// Set when a FileNotFound report arrives and read only when the SyncCompleted message is
        /// composed; nothing shown resets it.
        /// </summary>
        private bool _hasErrors;

        /// <summary>
        /// Set by Md5MissMatch reports and, like _hasErrors, only read for the final message.
        /// </summary>
        private bool _hasMd5Missmatch;

        private static Logger _logger;

        /// <summary>
        /// Only prepares state; nothing is downloaded until Start is called.
        /// </summary>
        public Syncer(string baseSyncUrl, string syncDir)
        {
            _syncDir = syncDir;

            _logger = new Logger(_syncDir);

            _baseSyncUrl = baseSyncUrl;
        }

        public bool InternalMode { get; set; }

        /// <summary>
        /// Handlers for ProgressChanged must be attached first, because the SyncStarted report
        /// raises the event without a null check. The start report also sleeps one second on the
        /// calling thread; the download itself continues on the worker after this returns.
        /// </summary>
        public void Start()
        {
            InternalMode = IsInternalMode();
            ReportProgress(SyncProgress.SyncStarted);
            _logger.Log(Logger.LogType.INFO, "STARTED");
            Sync();
        }

        /// <summary>
        /// Internal mode is on when a command-line argument equals /intern exactly, or when the
        /// ZenneliaInternal value stringifies to "1"; a missing key yields false through the
        /// null-conditional, and registry errors also yield false.
        /// </summary>
        private static bool IsInternalMode()
        {
            if (Environment.GetCommandLineArgs().Contains("/intern"))
            {
                return true;
            }
            try
            {
                RegistryKey rkFiloGlobals = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32)
                    .OpenSubKey(KeyZenneliaGlobals);
                return rkFiloGlobals?.GetValue("ZenneliaInternal", "0").ToString() == "1";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// DoWork runs on a thread-pool thread, so ProgressChanged fires off the caller's thread
        /// during downloads, while RunWorkerCompleted uses the captured synchronization context if
        /// there is one.
        /// </summary>
        private void Sync()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += workerGetFiles_RunWorkerCompleted;
            bw.DoWork += workerGetFiles_DoWork;
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Any exception thrown here, such as a missing label, ends the run and reaches the
        /// completion handler as e.Error.
        /// </summary>
        private void workerGetFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            string outdir = _syncDir;
            string filesList = Path.Combine(_syncDir, _filesListFileName);
            Uri downloadListUri = new Uri(_baseSyncUrl).Append(_filesListFileName);
            if (!Directory.Exists(outdir))
            {
                Directory.CreateDirectory(outdir);
            }

            _logger.Log(Logger.LogType.INFO, "Getting files list");
            FileDownload.DownloadSingleFile(downloadListUri, filesList, false, false);
            
            // Returning here still lets the completion handler report SyncCompleted without any
            // error flag set.
            if (!File.Exists(filesList))
            {
                return;
            }
            
            // Blank lines are dropped before indexing, so the stage positions below count only
            // non-blank entries.
            _filesList = File.ReadAllLines(filesList).Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
            // The list is removed once it has been read; a failed delete is rethrown and aborts
            // the run.
            DeleteFilesList(filesList);
            for (int i = 0; i < _filesList.Length; i++)
            {
                string item = _filesList[i];
                string outdirPerFile = _syncDir;
                
                //Download Labels
                if (i == 0)
                {
                    DownloadLabelIDs(item, outdirPerFile);
                    continue;
                }

                // {0} becomes the release version, so "R-{0}/setup.msi" with version 5.1 becomes
                // "R-5.1/setup.msi"; any other brace in an entry makes string.Format throw.
                item = string.Format(item, _releaseVersion);
                
                //Edge case: Download to specified folder because of third party files.
                if (item.Contains(";"))
                {
                    string[] dirExtraction = item.Split(';');
                    item = dirExtraction[0];
                    outdirPerFile = CombineInSyncDir(_syncDir, dirExtraction[1].Replace("/", "\\"));
                }

                // The local file name is the last URL segment.
                string labelFileName = item.Split('/').Last();

                if (!Directory.Exists(outdirPerFile))
                {
                    Directory.CreateDirectory(outdirPerFile);
                }

                //FSO Setup
                if (i == 1)
                {
                    // Entry two points at the setup label rather than the setup file itself.
                    GetFso(item, outdirPerFile, labelFileName);
                    continue;
                }

                //Get Patches
                if (i == 2)
                {
                    if (InternalMode)
                    {
                        // Replaces the "2_z.txt" ending with ".Intern_z.txt" in both the URL and
                        // the local name, so "patches2_z.txt" becomes "patches.Intern_z.txt".
                        item = item.Replace("2_z.txt", ".Intern_z.txt");
                        labelFileName = labelFileName.Replace("2_z.txt", ".Intern_z.txt");
                    }
                    GetPatches(item, outdirPerFile, labelFileName);
                    continue;
                }

                //Get Addons
                if (i == 3)
                {
                    // Components always land in the ZenneliaAddon subfolder, regardless of any
                    // folder given after a semicolon.
                    GetComponents(item, Path.Combine(_syncDir, "ZenneliaAddon"), labelFileName);
                    // Resets the bar before the plain files start.
                    ReportProgress(SyncProgress.DownloadInstallation, 0);
                    continue;
                }

                //Rest of files
                string baseUri = _baseSyncUrl;
                if (item.Contains("ZenneliaData"))
                {
                    // Entries mentioning ZenneliaData are fetched from another host by swapping
                    // the host name inside the base URL; other entries keep the base URL.
                    baseUri = baseUri.Replace("release.zennelia.example", "www.zennelia.example");
                }

                Uri uriNormal = new Uri(baseUri).Append(item);
                
                string filenameLocal = CombineInSyncDir(outdirPerFile, labelFileName);

                FileDownload.DownloadSingleFile(uriNormal, filenameLocal, true, false);
                
                // Counts plain files from entry five on: with 10 entries, i = 4 gives 1/7 × 100 ≈
                // 14 and the last, i = 9, gives 6/7 ≈ 86, so this loop never reports 100.
                int progress = Convert.ToInt32((((i - 3) / Convert.ToDouble(_filesList.Length - 3)) * 100));
                ReportProgress(SyncProgress.DownloadInstallation, progress);
            }
            // Reached only when the main list ran through without an exception.
            DownloadSideReleaseFiles();
            _logger.Log(Logger.LogType.INFO, "FINISHED");
        }

        /// <summary>
        /// The side label is looked up with errors ignored, so an absent label skips this stage
        /// quietly. When present, its first line becomes the side release version, and every
        /// side-list entry is filled with it and treated as a plain file, without stage positions.
        /// </summary>
        private void DownloadSideReleaseFiles()
        {
            string labelFileName = _releaseVersion + "_SideRelease.ID";
            string outdir = _syncDir;
            string filenameLocal = GetLabel(labelFileName, outdir, true);
            if (File.Exists(filenameLocal))
            {
                _sideReleaseVersion = Common.GetLabelFromFile(filenameLocal);
            }

            if (string.IsNullOrEmpty(_sideReleaseVersion))
            {
                return;
            }

            ReportProgress(SyncProgress.DownloadSideInstallationFiles, 0);
            string filesList = Path.Combine(_syncDir, _filesListSideReleaseFileName);
            Uri downloadListUri = new Uri(_baseSyncUrl).Append(_filesListSideReleaseFileName);
            FileDownload.DownloadSingleFile(downloadListUri, filesList, false, false);
            if (!File.Exists(filesList))
            {
                return;
            }
            // Overwrites the main list, which is no longer needed at this point.
            _filesList = File.ReadAllLines(filesList).Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
            
            DeleteFilesList(filesList);
            for (int i = 0; i < _filesList.Length; i++)
            {
                string item = _filesList[i];
                string outdirPerFile = _syncDir;
               
                item = string.Format(item, _sideReleaseVersion);
                //Edge case: Download to specified folder because of third party files.
                if (item.Contains(";"))
                {
                    string[] dirExtraction = item.Split(';');
                    item = dirExtraction[0];
                    outdirPerFile = CombineInSyncDir(_syncDir, dirExtraction[1].Replace("/", "\\"));
                }

                string labelFileName2 = item.Split('/').Last();

                if (!Directory.Exists(outdirPerFile))
                {
                    Directory.CreateDirectory(outdirPerFile);
                }

                Uri uriNormal = new Uri(_baseSyncUrl).Append(item);
                string filenameLocal2 = CombineInSyncDir(outdirPerFile, labelFileName2);

                FileDownload.DownloadSingleFile(uriNormal, filenameLocal2, true, false);
                
                // Runs from 1/n to n/n, for example 25, 50, 75 and 100 for four entries, and is
                // reported under DownloadInstallation so the main step text is shown.
                int progress = Convert.ToInt32((((i + 1) / Convert.ToDouble(_filesList.Length)) * 100));
                ReportProgress(SyncProgress.DownloadInstallation, progress);
            }
        }

        /// <summary>
        /// In internal mode ".Intern" is appended to the label name. A missing label is logged and
        /// thrown, aborting the worker, because no later entry can be formatted without the release
        /// version.
        /// </summary>
        private void DownloadLabelIDs(string labelFileName, string outdir)
        {
            if (InternalMode)
            {
                labelFileName += ".Intern";
            }
            string filenameLocal = GetLabel(labelFileName, outdir);

            if (!File.Exists(filenameLocal))
            {
                _logger.Log(Logger.LogType.ERROR, "Label couldn't be downloaded");
                throw new FileNotFoundException("Label couldn't be downloaded");
            }
                
            _releaseVersion = Common.GetLabelFromFile(filenameLocal);
            _logger.Log(Logger.LogType.INFO, "Releaseversion: " + _releaseVersion);
        }

        /// <summary>
        /// Fetches the file from the root of the base URL without an MD5 check and returns the
        /// local path whether or not a file arrived; callers test for existence.
        /// </summary>
        private string GetLabel(string labelFileName, string outdir, bool ignoreError = false)
        {
            string filenameLocal = CombineInSyncDir(outdir, labelFileName);
            FileDownload.DownloadSingleFile(new Uri(_baseSyncUrl).Append(labelFileName), filenameLocal, false, ignoreError);
            return filenameLocal;
        }

        /// <summary>
        /// On error, reports the message and raises Completed directly, because SyncCompleted is
        /// skipped on this path. On success, a control file carrying the long date is written
        /// before SyncCompleted raises Completed.
        /// </summary>
        private void workerGetFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ReportProgress(SyncProgress.ErrorGettingFilesList, e.Error.Message);
                Completed.Invoke();
                return;
            }
            File.WriteAllText(Path.Combine(_syncDir, "ZenneliaSync.Controlled.txt"), DateTime.Now.ToLongDateString() + Environment.NewLine + "Control file for the update through Zennelia Install Sync");
            ReportProgress(SyncProgress.SyncCompleted);
        }

        /// <summary>
        /// The component list sits at the same path with every "R-" replaced by "C-" and is saved
        /// in the sync root. It is parsed as XML, and the text of each installobject element is
        /// fetched from the server's ZenneliaAddon folder into outdir.
        /// </summary>
        private void GetComponents(string item, string outdir, string fileName)
        {
            Uri listUri = new Uri(_baseSyncUrl).Append(item.Replace("R-", "C-"));
            string outFile = CombineInSyncDir(_syncDir, fileName.Replace("R-", "C-"));
            FileDownload.DownloadSingleFile(listUri, outFile, false, false);
            if (!File.Exists(outFile))
            {
                return;
            }

            if (!Directory.Exists(outdir))
            {
                Directory.CreateDirectory(outdir);
            }
            ReportProgress(SyncProgress.DownloadAddons);

            if (!File.Exists(outFile))
            {
                Logger.GetInstance().Log(Logger.LogType.WARNING, outFile +
                                                                 " couldn't be downloaded. Downloads of components will be skipped.");
                return;
            }

            List<string> listFile = XDocument
                .Load(outFile)
                .Descendants().Where(c => c.Name == "installobject").Select(c => c.Value).ToList();

            if (!listFile.Any())
            {
                Logger.GetInstance().Log(Logger.LogType.WARNING, "No components available.");
                return;
            }

            FileDownload.GetMultipleDownloads(
                ReportDownloadMultiple, 
                ReportError,
                new Uri(_baseSyncUrl).Append("ZenneliaAddon").ToString(), 
                outdir, 
                listFile);
        }

        /// <summary>
        /// The patch list is plain text with one relative path per line. Each path is fetched from
        /// the base URL into the sync root, whatever outdir was given, and blank lines are kept,
        /// unlike in the main list.
        /// </summary>
        private void GetPatches(string item, string outdir, string fileName)
        {
            Uri labelListUri = new Uri(_baseSyncUrl).Append(item);
            string outFile = CombineInSyncDir(outdir, fileName);
            FileDownload.DownloadSingleFile(labelListUri, outFile, false, false);

            if (!File.Exists(outFile))
            {
                return;
            }

            ReportProgress(SyncProgress.DownloadPatches);

            if (!File.Exists(outFile))
            {
                Logger.GetInstance().Log(Logger.LogType.WARNING, labelListUri +
                                                                 " couldn't be downloaded. Downloads of patches will be skipped.");
                return;
            }

            List<string> listFile = File.ReadAllLines(outFile).ToList();

            if (!listFile.Any())
            {
                Logger.GetInstance().Log(Logger.LogType.WARNING, "No patches available.");
                return;
            }

            FileDownload.GetMultipleDownloads(
                ReportDownloadMultiple, 
                ReportError,
                _baseSyncUrl, 
                _syncDir, 
                listFile);
        }

        /// <summary>
        /// Tries the FSO variant of the label first and falls back to the FSN label; if neither
        /// arrives, the stage is skipped. The label's second line is the remote path of the setup,
        /// which is downloaded with progress reports under its last path segment.
        /// </summary>
        private void GetFso(string item, string outdir, string labelFileName)
        {
            string fsnLabelFile = labelFileName;
            string fsoLabelFile = fsnLabelFile.Replace("FSN", "FSO");
            string fsnFileUrl = item;
            // In the URL only an FSN directly after a slash is swapped, so "x/FSN_1.ID" becomes
            // "x/FSO_1.ID", while the file name above swaps every FSN.
            string fsoFileUrl = fsnFileUrl.Replace("/FSN", "/FSO");

            Uri fsoLabelUri = new Uri(_baseSyncUrl).Append(fsoFileUrl);
            string fsoLabelLocalPath = CombineInSyncDir(outdir, fsoLabelFile);
            FileDownload.DownloadSingleFile(fsoLabelUri, fsoLabelLocalPath, checkMd5: false, ignoreError: false);
            string labelPath = fsoLabelLocalPath;

            if (!File.Exists(fsoLabelLocalPath))
            {
                Uri fsnLabelUri = new Uri(_baseSyncUrl).Append(fsnFileUrl);
                string fsnLabelLocalPath = CombineInSyncDir(outdir, fsnLabelFile);
                
                FileDownload.DownloadSingleFile(fsnLabelUri, fsnLabelLocalPath, checkMd5: false, ignoreError: false);
                
                if (!File.Exists(fsnLabelLocalPath))
                {
                    return;
                }

                labelPath = fsnLabelLocalPath;
            }
            
            string remoteFilePath = Common.GetLabelFromFile(labelPath, true);

            string label = remoteFilePath.Split('/').Last();
            string downloadFileFsoLocalPath = CombineInSyncDir(outdir, label);
            
            Uri downloadFileUri = new Uri(_baseSyncUrl).Append(remoteFilePath);
            
            ReportProgress(SyncProgress.DownloadFsoSetup);
            FileDownload.DownloadSingleFileWithProgress(
                ReportDownloadProgress, 
                ReportError,
                downloadFileUri, 
                downloadFileFsoLocalPath
                );
            
            // copy fso setup into the parent folder, if existing
            string destinationFolder = Path.GetDirectoryName(downloadFileFsoLocalPath);
            // The copy overwrites any existing SelvoTor.msi in the folder above the setup's
            // folder.
            if (File.Exists(downloadFileFsoLocalPath) && !string.IsNullOrEmpty(destinationFolder))
            {
                DirectoryInfo fsoFolder = new DirectoryInfo(destinationFolder);
                string destination = Path.Combine(fsoFolder.Parent.FullName, "SelvoTor.msi");
                File.Copy(downloadFileFsoLocalPath, destination, true);
            }
        }

        /// <summary>
        /// Resolves the combined path to an absolute path and requires it to lie within the sync
        /// directory, compared case-insensitively; otherwise it logs and throws
        /// InvalidDataException. Appending a separator to both sides lets the sync directory itself
        /// pass but stops a sibling such as C:\sync2 from passing as inside C:\sync. The returned
        /// value is the unresolved combined path.
        /// </summary>
        private static string CombineInSyncDir(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            string root = Path.GetFullPath(string.IsNullOrEmpty(_syncDir) ? "." : _syncDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (!(fullPath + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                _logger.Log(Logger.LogType.ERROR, "Path outside of the sync directory: " + path);
                throw new InvalidDataException("Path outside of the sync directory: " + path);
            }
            return path;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file; any other failure is written to the
        /// console and rethrown, ending the worker with that error.
        /// </summary>
        private static void DeleteFilesList(string filesList)
        {
            try
            {
                File.Delete(filesList);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Packs the total as Key and the progress as Value for the DownloadProgress case.
        /// </summary>
        private void ReportDownloadProgress(double fileSize, double progress)
        {
            ReportProgress(SyncProgress.DownloadProgress, new KeyValuePair<double, double>(fileSize, progress));
        }

        private void ReportError(string file, SyncProgress type)
        {
            ReportProgress(type, file);
        }

        private void ReportDownloadMultiple(int fileCount, int progress)
        {
            ReportProgress(SyncProgress.DownloadProgressMultiple, new KeyValuePair<int, int>(fileCount, progress));
        }

        private void ReportProgress(SyncProgress syncProgress)
        {
            ReportProgress(syncProgress, null);
        }

        /// <summary>
        /// Maps each stage to a ProgressChanged call with a percentage and a text, and for most
        /// stages sleeps on the calling thread so the message stays visible. Stages that read
        /// args[0] must be given a value, and stages not listed here raise nothing.
        /// </summary>
        private void ReportProgress(SyncProgress syncProgress, params object[] args)
        {
            switch (syncProgress)
            {
                case SyncProgress.ErrorGettingFilesList:
                    ProgressChanged(100, args[0].ToString(), Result.Error);
                    Thread.Sleep(5000);
                    break;
                case SyncProgress.Md5MissMatch:
                    Thread.Sleep(3000);
                    // Reports -1 as the progress and marks the mismatch for the final message.
                    ProgressChanged(-1, args[0].ToString(), Result.Warning);
                    _hasMd5Missmatch = true;
                    break;
                case SyncProgress.FileNotFound:
                    ProgressChanged(100, Properties.Resources.FileNotFound + Environment.NewLine
                        + args[0], Result.Error);
                    Thread.Sleep(3000);
                    _hasErrors = true;
                    break;
                case SyncProgress.DownloadSideInstallationFiles:
                    ProgressChanged((int)args[0], "Dateien für Nebeninstallation herunterladen.");
                    Thread.Sleep(500);
                    break;
                case SyncProgress.DownloadInstallation:
                    ProgressChanged((int)args[0], "Schritt 4 von 4: " + Properties.Resources.InstallationPackage);
                    Thread.Sleep(500);
                    break;
                case SyncProgress.SkipDownload:
                    ProgressChanged(100, "No different package found, skip download");
                    Thread.Sleep(500);
                    break;
                case SyncProgress.DownloadFsoSetup:
                    ProgressChanged(0, "Schritt 1 von 4: " + Properties.Resources.FsnSetup);
                    Thread.Sleep(500);
                    break;
                case SyncProgress.DownloadAddons:
                    ProgressChanged(0, "Schritt 3 von 4: " + Properties.Resources.Addons);
                    Thread.Sleep(500);
                    break;
                case SyncProgress.DownloadPatches:
                    ProgressChanged(0, "Schritt 2 von 4: " + Properties.Resources.Patches);
                    Thread.Sleep(500);
                    break;
                case SyncProgress.DownloadProgress:
                    KeyValuePair<double, double> valueProgress = (KeyValuePair<double, double>)args[0];
                    // Progress over total, rounded to two decimal places and then truncated by the
                    // int cast; 512 of 2048 gives 25.
                    double progress = Math.Round(valueProgress.Value / valueProgress.Key * 100, 2);
                    ProgressChanged((int)progress, "");
                    break; 
                case SyncProgress.DownloadProgressMultiple:
                    KeyValuePair<int, int> valueProgressMultiple = (KeyValuePair<int, int>)args[0];
                    // Completed count over file count; 3 of 8 gives 37.5, which is passed on as
                    // 37.
                    double progressMultiple = (double)valueProgressMultiple.Value / (double)valueProgressMultiple.Key * 100;
                    ProgressChanged((int)progressMultiple, "");
                    break; 
                case SyncProgress.SyncStarted:
                    ProgressChanged(0, Properties.Resources.Starting);
                    Thread.Sleep(1000);
                    break;
                // Errors or mismatches extend the pause to five seconds and mark the result as
                // Warning; a run that finishes normally raises Completed only from here.
                case SyncProgress.SyncCompleted:
                    string message = Properties.Resources.Done;
                    if (_hasErrors)
                    {
                        message += Properties.Resources.HasErrors + Environment.NewLine;
                    }

                    if (_hasMd5Missmatch)
                    {
                        message += "Some files couldn't be validated: MD5 Sum missmatch.";
                    }

                    int timeout = (_hasErrors || _hasMd5Missmatch) ? 5000 : 1000;

                    if (_hasErrors || _hasMd5Missmatch)
                    {
                        ProgressChanged(100, message, Result.Warning);
                    }
                    else
                    {
                        ProgressChanged(100, message);
                    }

                    Thread.Sleep(timeout);
                    Completed();

                    break;
            }
        }

        public event ProgressChangedHandler ProgressChanged;

        /// <summary>
        /// result defaults to Okay; progress is 0 to 100 except for the -1 sent with checksum
        /// warnings.
        /// </summary>
        public delegate void ProgressChangedHandler(int progress, string text, Result result = Result.Okay);

        public event CompletedHandler Completed;
        public delegate void CompletedHandler();
    }
}
