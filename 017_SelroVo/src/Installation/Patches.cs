/*
 * Checks, downloads and installs file patches for an installed release, and shows their release
 * notes. ExecuteInstallation and PatchAvailable both validate the release name and folder. Both
 * then use PreparePatches to download the server's patch list and to fetch, unzip and
 * integrity-check each patch into a per-release cache folder, and CheckInstalledPatches to compare
 * the patch files with a list kept in the installation folder. ExecuteInstallation then stages
 * each missing file beside its target with CheckWriteAccessForPatches and swaps it in with
 * CopyPatchFilesToInstallation, in that order. The global PatchCheckRunning flag keeps runs from
 * overlapping. Every outcome after that flag is set passes through
 * ExecutePatchCheckAndInstallationCompleted, which clears it and raises OnPatchCompleted.
 */
#region Usings

using Zennelia;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.Integrity;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Registry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Directories = SelroVo.IO.Directories;
using Functions = SelroVo.Registry.Functions;
using Resources = SelroVo.Properties.Resources;

#endregion

namespace SelroVo.Installation
{
    public static class Patches
    {
        #region Public Delegates & Events

        /// <summary>
        /// Raised with a null sender once a run ends; subscribers receive the result code and the
        /// message that was also logged.
        /// </summary>
        public static event EventHandler<PatchCompletedEventArgs> OnPatchCompleted;
        /// <summary>
        /// Raised with a null sender for preparation, download, unpack, staging and install steps,
        /// carrying the current position and the total count.
        /// </summary>
        public static event EventHandler<PatchProgressEventargs> OnPatchProgress;

        #endregion


        /// <summary>
        /// Name of the text file in the installation folder that ExecuteInstallation rewrites after
        /// a successful install with the path of every available patch file. CheckInstalledPatches
        /// treats a file as installed when any line of this list contains the file's
        /// folder-and-name string.
        /// </summary>
        public const string PatchListInstallationName = "_installedPatchFiles.txt";

        #region Public Methods and Operators

        /// <summary>
        /// Single exit point for a run. It logs the message as info for Okay and as a warning for
        /// any other status, then clears PatchCheckRunning so a new run can start. It raises
        /// OnPatchCompleted with a null sender and returns the status unchanged, so callers can
        /// finish with one return statement.
        /// </summary>
        private static PatchCheckResult ExecutePatchCheckAndInstallationCompleted(
            PatchCheckResult status,
            string message)
        {
            if (status == PatchCheckResult.Okay)
            {
                Logging.Default.Info(message);
            }
            else
            {
                Logging.Default.Warning(message);
            }

            MyGlobals.PatchCheckRunning = false;
            if (OnPatchCompleted != null)
            {
                OnPatchCompleted(null, new PatchCompletedEventArgs(status, message));
            }

            return status;
        }

        /// <summary>
        /// Stores the time of the latest check as "PatchLastCheck" under the current user's
        /// management key. Both entry points call this only after the release name has matched, so
        /// a failed name check leaves the previous time in place.
        /// </summary>
        private static void SetPatchCheckReferenceTime(DateTime d)
        {
            Functions.SetRegValue(
                @"Software\Valsatec + Beldevan GmbH\Management",
                "PatchLastCheck",
                RegistryHive.CurrentUser,
                d,
                true);
        }

        /// <summary>
        /// Runs the installation through the interactive monitor dialog. It builds one
        /// patch-installation action with index 0 for the installed release and sets Autoexec. The
        /// dialog is shown modally, so the call returns only after it closes.
        /// </summary>
        public static void DoPatchInstallationWithProgressWindows()
        {
            var installActions = new List<InstallAction>
                                             {
                                                 Release.GetInstallAction(ActionType.PatchInstallation, 0)
                                             };

            var installMonitor = new InstallationMonitor
                                           {
                                               ReleaseName = Release.GetInstalledReleaseName(),
                                               ReleaseFolder = Directories.GetInstalledReleaseFolder(),
                                               Autoexec = true,
                                               Actionlist = installActions
                                           };


            installMonitor.ShowDialog();
        }

        /// <summary>
        /// Writes CRC values for each patch zip through a checker for the given release. It then
        /// merges the per-patch CRC data through a reader-writer built on the installed release
        /// name. ExecuteInstallation calls it only after every missing file was copied in.
        /// </summary>
        private static void WriteCrcValues(string releaseName, List<Patch> patches)
        {
            var checker = new Checker(releaseName, true, true);
            foreach (var patch in patches)
            {
                checker.WriteCrcValuesByFile(patch.PatchZipFileName);
            }

            var crcmanager = new CrcReaderWriter(Release.GetInstalledReleaseName(), false, true);
            crcmanager.MergeCrcPatches();
        }


        /// <summary>
        /// Full check-and-install run, step by step: busy flag, release name match, folder lookup,
        /// patch preparation, installed-file comparison, process check, staging, copying, CRC
        /// write, list file, registry updates. Each failure ends the run. From the folder check on,
        /// failures write a code to "PatchesResult": -1 folder missing, -4 processes still open, -2
        /// staging failed, -3 copy failed; success writes 0. Any exception becomes
        /// PatchesInCompleteFilesMissing with the exception's message.
        /// </summary>
        public static PatchCheckResult ExecuteInstallation(string releaseName, bool fromLocalDir)
        {
            // Another run is active, so this one reports PatchCheckNotDone without touching any
            // files.
            if (MyGlobals.PatchCheckRunning)
            {
                return ExecutePatchCheckAndInstallationCompleted(
                    PatchCheckResult.PatchCheckNotDone,
                    Resources.PatchInstallationRunning);
            }

            MyGlobals.PatchCheckRunning = true;

            Logging.Default.Info("ExecuteInstallation");

            if (releaseName == null)
            {
                return ExecutePatchCheckAndInstallationCompleted(
                    PatchCheckResult.ZenneliaInstallationNotFound,
                    Resources.ZenneliaInstallationNotFound);
            }

            try
            {
                var activeRelease = Release.GetInstalledReleaseName();

                Logging.Default.Info("activeRelease: " + activeRelease);
                Logging.Default.Info("releaseName: " + releaseName);

                // The comparison ignores case, so "R1" and "r1" match; any other difference ends
                // the run before the check time is stored.
                if (!string.Equals(activeRelease, releaseName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ActiveReleaseDoesNotMatchCurrentRelease,
                        Resources.ActiveReleaseDoesNotMatchCurrentRelease);
                }

                SetPatchCheckReferenceTime(DateTime.Now);


                // Patches are cached per release, under the cache path joined with the release
                // name; both the zips and their unzip folders live there.
                var patchFolder = Path.Combine(Directories.GetZenneliaCachePath(), releaseName);
                var releaseFolder = Directories.GetInstallationFolder(releaseName);


                Logging.Default.Info("patchFolder: " + patchFolder);
                Logging.Default.Info("releaseFolder: " + releaseFolder);

                if (string.IsNullOrEmpty(releaseFolder))
                {
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ZenneliaInstallationNotFound,
                        Resources.ZenneliaInstallationNotFound);
                }

                // When the installed release folder is known and the internal setting is on, that
                // folder replaces the one looked up by release name. Every later step, including
                // the list file, staging and copying, then uses it.
                string checkFolder = Directories.GetInstalledReleaseFolder();
                if (!string.IsNullOrEmpty(checkFolder) && Registry.Settings.GetInternalStatus())
                {
                    releaseFolder = checkFolder;
                }

                if (!Directory.Exists(releaseFolder))
                {
                    Functions.SetPatchResultToRegistry("PatchesResult", -1);
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ZenneliaInstallationNotFound,
                        string.Format(Resources.InstallationNotFound, releaseName));
                }

                Logging.Default.Info("PreparePatches");
                // A null result means at least one patch could not be downloaded, unpacked or
                // verified. It is reported as Okay with the no-patches message, so nothing is
                // installed from an incomplete set.
                var patches = PreparePatches(releaseName, patchFolder, fromLocalDir);
                if (patches == null)
                {
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.Okay,
                        Resources.NoPatchesAvailable);
                }

                var patchListFile = Path.Combine(releaseFolder, PatchListInstallationName);
                Logging.Default.Info("GetAvailablePatchFiles");
                var availablePatches = GetAvailablePatchFiles(patches);
                Logging.Default.Info("CheckInstalledPatches");
                // A null result gives PatchCheckNotDone. An empty list means every relevant file
                // is already installed, and only the qualified release name is refreshed with the
                // current patch level.
                var missingPatchFiles = CheckInstalledPatches(releaseName, availablePatches, patchListFile);

                if (missingPatchFiles == null)
                {
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.PatchCheckNotDone,
                        Resources.PatchCheckNotDone);
                }
                if (missingPatchFiles.Count == 0)
                {
                    var lvl = GetInstalledPatchLevel(patches);                   
                    Release.SetQualifiedReleaseName(releaseName, releaseFolder,lvl);
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.Okay,
                        Resources.PatchesAreUpToDate);
                }

                Logging.Default.Info("CheckAllProcessesClosed");
                // Files cannot be replaced while running processes hold them, so this check has to
                // pass before any staging.
                if (!CheckProcess.CheckAllClosedForPatchInstallation())
                {
                    Functions.SetPatchResultToRegistry("PatchesResult", -4);
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.DestinationFolderLocked,
                        Resources.DestinationFolderLocked);
                }

                Logging.Default.Info("CheckWriteAccessForPatches");
                // Staging must run before copying: it proves that each target can be moved and
                // leaves a copy of each new file beside its target, and
                // CopyPatchFilesToInstallation then moves those staged copies into place.
                if (!CheckWriteAccessForPatches(releaseName, missingPatchFiles, releaseFolder, patchFolder))
                {
                    Functions.SetPatchResultToRegistry("PatchesResult", -2);
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.DestinationFolderWriteAccessDenied,
                        Resources.DestinationFolderWriteAccessDenied);
                }

                Logging.Default.Info("CopyPatchFilesToInstallation");
                if (!CopyPatchFilesToInstallation(releaseName, missingPatchFiles, releaseFolder))
                {
                    Functions.SetPatchResultToRegistry("PatchesResult", -3);
                    return ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.PatchCopyFailed,
                        Resources.PatchCopyFailed);
                }

                Logging.Default.Info("WriteCrcValues");
                // CRC data is written for every prepared patch, not only for the patches whose
                // files were missing.
                WriteCrcValues(releaseName, patches);

                // The list is rewritten with the full cached path of every available file,
                // including files that CheckInstalledPatches skips. The next check can then find
                // each one by substring match.
                var availableFilesString = availablePatches.Select(
                    pf => Path.Combine(patchFolder, pf.PatchFolder, pf.Patchfile)).ToList();
                File.WriteAllLines(patchListFile, availableFilesString);

                // The level is the index reported by the last prepared patch; for example, three
                // patches whose last reports index 3 store level 3 with the release name.
                var currentLvl = GetInstalledPatchLevel(patches);
                Release.SetQualifiedReleaseName(releaseName, releaseFolder, currentLvl);

                // On success the markers that PatchAvailable leaves are cleared: the result
                // becomes 0, "PatchesAvailableSince" is deleted, and the pending, status and FSO
                // values are reset.
                Functions.SetPatchResultToRegistry("PatchesResult", 0);
                Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Management", "PatchesAvailableSince");
                Release.InstallationAdaptation("/sendreleaseinformation", releaseFolder);
                Functions.SetZenneliaCuManagement("PatchPending", string.Empty);
                Functions.SetZenneliaCuManagement("PatchStatus", 0);
                Functions.SetZenneliaCuManagement("FSORequired", string.Empty);
                return ExecutePatchCheckAndInstallationCompleted(
                    PatchCheckResult.Okay,
                    Resources.AllPatchesInstalled);
            }
            catch (Exception ex)
            {
                // Any exception thrown by the steps above ends the run with this status and the
                // exception text as the message.
                return ExecutePatchCheckAndInstallationCompleted(PatchCheckResult.PatchesInCompleteFilesMissing, ex.Message);
            }
        }

        /// <summary>
        /// Calls ExecuteInstallation on the calling thread and discards its return value; callers
        /// learn the outcome only from OnPatchCompleted.
        /// </summary>
        public static void ExecuteInstallationAsync(string releaseName, bool fromLocalDir)
        {
            ExecuteInstallation(releaseName, fromLocalDir);
        }


        /// <summary>
        /// Check-only run: it repeats ExecuteInstallation's validation and comparison but copies
        /// nothing. When files are missing, it logs each one, stores the current time under
        /// "PatchesAvailableSince" and reports PatchesPreparedForInstallation with the count. A run
        /// that finds the busy flag already set returns at once and raises no event.
        /// </summary>
        public static void PatchAvailable(string releaseName)
        {
            Logging.Default.Info("UpdateAvailable");

            if (MyGlobals.PatchCheckRunning)
            {
                return;
            }

            MyGlobals.PatchCheckRunning = true;

            if (releaseName == null)
            {
                ExecutePatchCheckAndInstallationCompleted(
                    PatchCheckResult.ZenneliaInstallationNotFound,
                    Resources.ZenneliaInstallationNotFound);
                return;
            }

            try
            {
                var activeRelease = Release.GetInstalledReleaseName();
                Logging.Default.Info("activeRelease: " + activeRelease);
                Logging.Default.Info("releaseName: " + releaseName);

                if (!string.Equals(activeRelease, releaseName, StringComparison.InvariantCultureIgnoreCase))
                {
                    ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ActiveReleaseDoesNotMatchCurrentRelease,
                        Resources.ActiveReleaseDoesNotMatchCurrentRelease);
                    return;
                }

                SetPatchCheckReferenceTime(DateTime.Now);


                var patchFolder = Path.Combine(Directories.GetZenneliaCachePath(), releaseName);
                var releaseFolder = Directories.GetInstallationFolder(releaseName);

                Logging.Default.Info("patchFolder: " + patchFolder);
                Logging.Default.Info("releaseFolder: " + releaseFolder);

                if (string.IsNullOrEmpty(releaseFolder))
                {
                    ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ZenneliaInstallationNotFound,
                        Resources.ZenneliaInstallationNotFound);
                    return;
                }

                string checkFolder = Directories.GetInstalledReleaseFolder();
                if (!string.IsNullOrEmpty(checkFolder) && Registry.Settings.GetInternalStatus())
                {
                    releaseFolder = checkFolder;
                }

                if (!Directory.Exists(releaseFolder))
                {
                    Functions.SetPatchResultToRegistry("PatchesResult", -1);
                    ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.ZenneliaInstallationNotFound,
                        string.Format(Resources.InstallationNotFound, releaseName));
                    return;
                }

                // The local-server setting decides whether GetPatchFilesInternal keeps the
                // downloaded patch list in the cache or deletes it after reading.
                var patches = PreparePatches(releaseName, patchFolder, LocalServer.IsEnabled());
                if (patches == null)
                {
                    ExecutePatchCheckAndInstallationCompleted(PatchCheckResult.Okay, Resources.NoPatchesAvailable);
                    return;
                }

                int number;
                // This test applies only to the remote server. If the status file shows a higher
                // patch number than the server lists, for example P7 installed against 5 server
                // patches, the run ends as Okay with the no-patches message.
                if (!LocalServer.IsEnabled() && (NewerPatchInstalled(patches.Count, out number)))
                {
                    Logging.Default.Info(
                        "A newer patch is installed. Installed: Patch " + number + ", on Server: Patch " + patches.Count);
                    ExecutePatchCheckAndInstallationCompleted(PatchCheckResult.Okay, Resources.NoPatchesAvailable);
                    return;
                }

                var patchListFile = Path.Combine(releaseFolder, PatchListInstallationName);
                var availablePatches = GetAvailablePatchFiles(patches);
                var missingPatchFiles = CheckInstalledPatches(releaseName, availablePatches, patchListFile);

                if (missingPatchFiles == null)
                {
                    ExecutePatchCheckAndInstallationCompleted(
                        PatchCheckResult.PatchCheckNotDone,
                        Resources.PatchCheckNotDone);
                    return;
                }

                if (missingPatchFiles.Count == 0)
                {
                    var currentLvl = GetInstalledPatchLevel(patches);
                    Release.SetQualifiedReleaseName(releaseName, releaseFolder, currentLvl);
                    ExecutePatchCheckAndInstallationCompleted(PatchCheckResult.Okay, Resources.PatchesAreUpToDate);
                    return;
                }

                foreach (var pf in missingPatchFiles)
                {
                    Logging.Default.Info("patch pending for -->" + pf.GetDirAndFileName());
                }

                // The value is DateTime.ToBinary of the current time; ExecuteInstallation deletes
                // this entry after a successful install.
                Functions.SetPatchResultToRegistry("PatchesAvailableSince", DateTime.Now.ToBinary());
                ExecutePatchCheckAndInstallationCompleted(
                    PatchCheckResult.PatchesPreparedForInstallation,
                    string.Format(Resources.FilesReadyForInstallation, missingPatchFiles.Count));
            }
            catch (Exception ex)
            {
                ExecutePatchCheckAndInstallationCompleted(PatchCheckResult.PatchesInCompleteFilesMissing, ex.Message);
            }
        }

        /// <summary>
        /// Reads the installed release's status file and returns true only when it holds exactly
        /// one line shaped "text/P&lt;n&gt;" and n is greater than the server's patch count; n is
        /// returned in number. For example, "X/P7" with 5 patches gives true and 7, and "X/P4"
        /// gives false and 4. A missing file, extra lines, no single slash or a second part not
        /// starting with "P" give false and 0.
        /// </summary>
        private static bool NewerPatchInstalled(int patchesCount, out int number)
        {
            number = 0;
            var statusFile = Release.GetReleaseStatusFile(
                Release.GetInstalledReleaseName(),
                Directories.GetInstalledReleaseFolder());
            if (!File.Exists(statusFile))
            {
                return false;
            }
            var rlsData = File.ReadAllLines(statusFile);
            if (rlsData.Length != 1)
            {
                return false;
            }
            var version = rlsData[0].Split('/');
            if (version.Length != 2)
            {
                return false;
            }

            if (!version[1].StartsWith("P"))
            {
                return false;
            }

            // Every "P" is removed before parsing, so "P12" yields 12. A failed parse sets number
            // to 0, and the method returns false.
            if (Int32.TryParse(version[1].Replace("P", ""), out number))
            {
                if (number > patchesCount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the last patch in list order, or 0 for an empty list, so the result
        /// follows the order in which the server lists the patches.
        /// </summary>
        private static int GetInstalledPatchLevel(IList<Patch> patches)
        {

            if (patches.Count == 0)
            {
                return 0;
            }
            return patches[patches.Count-1].PatchIndex();
        }


        /// <summary>
        /// With the default false for fromLocalDir, any cached list file is deleted first, so the
        /// list is downloaded fresh.
        /// </summary>
        public static List<string> GetPatchFiles(string releaseName, bool fromLocalDir = false)
        {
            return GetPatchFilesInternal(releaseName, fromLocalDir);
        }

        /// <summary>
        /// Downloads the release's patch list into the release cache folder, creating the folder if
        /// needed; the internal list name is used when the internal setting is on. It returns the
        /// file's lines, each a server-relative patch path. If no file exists after the download,
        /// the result is an empty list. A ".customPatchLevel.txt" file in the cache folder can cut
        /// the list short.
        /// </summary>
        private static List<string> GetPatchFilesInternal(string releaseName, bool fromLocalDir)
        {
            bool isInternal = Registry.Settings.GetInternalStatus();

            var resultFile = "Patchlist2_z.txt";
            var resultFileIntern = "Patchlist.Intern_z.txt";

            var patchlistFile = resultFile;
            if (isInternal)
            {
                patchlistFile = resultFileIntern;
            }

            var serverFile = Common.WebAddressCombine(
                DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None),
                releaseName,
                patchlistFile);

            var patchFolder = Path.Combine(Directories.GetZenneliaCachePath(), releaseName);

            if (!Directory.Exists(patchFolder))
            {
                Directory.CreateDirectory(patchFolder);
            }

            var resultFilepath = Path.Combine(patchFolder, patchlistFile);
            // In remote mode the old copy is deleted first. If it survives, for example because it
            // is locked, the download target gets the current tick count appended, so the stale
            // content is not read.
            if (!fromLocalDir)
            {
                Files.DeleteFile(resultFilepath);
                if (File.Exists(resultFilepath))
                {
                    resultFilepath += DateTime.Now.Ticks;
                }
            }

            DownloadFunctions.FileDownload(serverFile, resultFilepath);

            if (!File.Exists(resultFilepath))
            {
                return new List<string>();
            }

            var paths = File.ReadAllLines(resultFilepath);
            // Only in remote mode is the downloaded list deleted after reading; in local mode it
            // stays in the cache.
            if (!fromLocalDir)
            {
                Files.DeleteFile(resultFilepath);
            }


            // If the first line of this file is an integer no larger than the list length, only
            // that many leading entries are kept. For example, with 5 entries, "3" returns the
            // first 3, while "8" or a non-number returns all 5.
            var customPatchlevelFile = Path.Combine(patchFolder, ".customPatchLevel.txt");
            if (File.Exists(customPatchlevelFile))
            {
                var levelStr = File.ReadLines(customPatchlevelFile).FirstOrDefault();
                int customLevel;
                if (!string.IsNullOrEmpty(levelStr) && Int32.TryParse(levelStr, out customLevel) && paths.Length >= customLevel)
                {
                    return paths.Take(customLevel).ToList();
                }
            }


            return paths.ToList();
        }


        /// <summary>
        /// For each listed path, this derives the zip file and its unzip folder in the cache and
        /// drops the cached copy when the server hash differs. It downloads the zip when it is
        /// missing or fails its local hash, unzips it on first use and checks that every entry was
        /// extracted. Then it writes the MD5 hash file and runs the CRC check. The result is the
        /// patches in list order, or null when any patch is missing, failed to unpack or failed the
        /// CRC check.
        /// </summary>
        private static List<Patch> PreparePatches(string releaseName, string patchFolder, bool fromLocalDir)
        {
            Logging.Default.Info("PreparePatches");
            var patchFiles = GetPatchFiles(releaseName, fromLocalDir);

            Logging.Default.Info("patchFiles: " + String.Join(",", patchFiles));

            List<string> missingPatchFiles = new List<string>();
            List<Patch> patches = new List<Patch>();

            var curpos = 0;
            var crcChecker = new Checker(releaseName, true, true);

            foreach (var patchFile in patchFiles)
            {
                curpos++;
                var patchName = Path.GetFileNameWithoutExtension(patchFile);
                Logging.Default.Info("patchName: " + patchName);
                var patchFileName = Path.GetFileName(patchFile);

                if (OnPatchProgress != null)
                {
                    OnPatchProgress(
                        null,
                        new PatchProgressEventargs(curpos, patchFiles.Count, Resources.Prepare + patchName));
                }
                // Entries without a file name, such as empty lines, are skipped without counting
                // as missing, though the progress position still advances.
                if (!String.IsNullOrEmpty(patchName) && !String.IsNullOrEmpty(patchFileName))
                {
                    var localFile = Path.Combine(patchFolder, patchFileName);
                    var localPath = Path.Combine(patchFolder, patchName);
                    var webAddress =
                        Common.WebAddressCombine(
                            DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None),
                            patchFile);

                    // This must come before the existence check: a changed server hash deletes the
                    // local zip and folder, which forces the download below.
                    CheckIfPatchChanged(localFile, webAddress, localPath);

                    if (!File.Exists(localFile) ||
                        (File.Exists(localFile) && !HashCheck.CheckHashForExistingFile(localFile)))
                    {
                        if (OnPatchProgress != null)
                        {
                            OnPatchProgress(
                                null,
                                new PatchProgressEventargs(curpos, patchFiles.Count, Resources.DownloadPatch + patchFileName));
                        }
                        DownloadFunctions.FileDownload(webAddress, localFile);
                    }

                    if (File.Exists(localFile))
                    {
                        var folder = Path.Combine(patchFolder, patchName);
                        var patch = new Patch(localFile, folder);
                        var validExtraction = true;
                        if (OnPatchProgress != null)
                        {
                            OnPatchProgress(
                                null,
                                new PatchProgressEventargs(curpos, patchFiles.Count, Resources.Unpack + patchFileName));
                        }
                        // An existing folder counts as already unpacked and is not checked again.
                        // Only a fresh extraction is verified entry by entry, and an incomplete
                        // one is deleted.
                        if (!Directory.Exists(folder))
                        {
                            var l = new SelroVo.Helper.ZipFile(localFile).GetFiles();
                            patch.Unzip();
                            if (l.Select(uFile => Path.Combine(folder, uFile)).Any(fc => !File.Exists(fc)))
                            {
                                validExtraction = false;
                                Directories.DeleteDirectory(folder);
                            }
                        }
                        // A failed extraction stops the loop, so later patches are neither
                        // downloaded nor checked, and the null return below cancels the run.
                        if (!validExtraction)
                        {
                            Logging.Default.Error("Unpacking patch failed. Patch Installation aborted.");
                            missingPatchFiles.Add(localFile);
                            break;
                        }

                        // The patch joins the list before its CRC check, but a CRC failure still
                        // makes the method return null.
                        patches.Add(patch);

                        // Writes the zip's MD5 to the file that HashCheck.GetHashFileForCheck
                        // names for it.
                        File.WriteAllText(HashCheck.GetHashFileForCheck(localFile), HashCheck.GetMd5FromFile(localFile));

                        var zipValid = crcChecker.CheckZipValid(localFile, folder).ValidityResult;

                        // An invalid CRC result deletes both the unzip folder and the zip, so the
                        // next run downloads the patch again. Unlike an unpack failure, this does
                        // not stop the loop, so the remaining patches are still fetched.
                        if (zipValid == ValidityResult.Invalid)
                        {
                            missingPatchFiles.Add(localFile);
                            Logging.Default.Error("Integrity check for patch " + patchFileName + " failed.");
                            if (Directory.Exists(localPath))
                            {
                                Directory.Delete(localPath, true);
                            }
                            if (File.Exists(localFile))
                            {
                                File.Delete(localFile);
                            }
                            Logging.Default.Error("Deleting " + patchFileName);
                        }
                    }
                    else
                    {
                        missingPatchFiles.Add(localFile);
                    }
                }
            }
            // Sends the final progress event with the number of list entries; this happens even
            // when the method then returns null.
            SetPatchInfoProgress(patchFiles);


            if (missingPatchFiles.Count>0)
            {
                Logging.Default.Error("Missing or corrupted patch files: " + String.Join(", ", missingPatchFiles));
                return null;
            }
            return patches;
        }

        /// <summary>
        /// Deletes the cached zip and its unzip folder when HashCheck reports that the local hash
        /// does not match the server's. PreparePatches then sees the zip as missing and downloads
        /// it again.
        /// </summary>
        private static void CheckIfPatchChanged(string checkFile, string webAddress, string checkFolder)
        {
            if (!HashCheck.LocalHashMatchesWebHash(checkFile, webAddress))
            {
                if (Directory.Exists(checkFolder))
                {
                    Directory.Delete(checkFolder, true);
                }
                if (File.Exists(checkFile))
                {
                    File.Delete(checkFile);
                }

                Logging.Default.Error("Patch changed, deleting old patch and hash.");
            }
        }

        /// <summary>
        /// Reports the full count as both position and total, with the singular text for zero or
        /// one entries and the plural text otherwise; for example, 3 entries give the plural text
        /// formatted with 3.
        /// </summary>
        private static void SetPatchInfoProgress(List<string> patchFiles)
        {
            var patchCopy = Resources.PatchesPreparedForInstallationSingle;
            if (patchFiles.Count > 1)
            {
                patchCopy = Resources.PatchesPreparedForInstallationMulti;
            }
            if (OnPatchProgress != null)
            {
                OnPatchProgress(
                    null,
                    new PatchProgressEventargs(
                        patchFiles.Count,
                        patchFiles.Count,
                        string.Format(patchCopy, patchFiles.Count)));
            }
        }

        /// Determine files from all available patches
        private static List<PatchFile> GetAvailablePatchFiles(List<Patch> patches)
        {
            // Concatenates the file lists of all patches in patch order. The same file name can
            // appear once per patch, and CheckInstalledPatches uses that to find later versions of
            // a file.
            List<PatchFile> patchFilesAvailable = new List<PatchFile>();

            patches.ForEach(c => patchFilesAvailable.AddRange(c.Filelist()));

            return patchFilesAvailable;
        }


        /// Determine if all necessary patches are in the installed patch file
        private static List<PatchFile> CheckInstalledPatches(
            string releaseName,
            IEnumerable<PatchFile> patchFilesAvailable,
            string patchListInstallation)
        {
            // Without a list file nothing counts as installed, so every relevant file is reported
            // missing.
            var patchFilesInstalled = new string[0];

            if (File.Exists(patchListInstallation))
            {
                patchFilesInstalled = File.ReadAllLines(patchListInstallation);
            }

            List<PatchFile> missingPatchFiles = new List<PatchFile>();

            var patchFilesAvailableList = patchFilesAvailable.ToList();
            for (var j = 0; j < patchFilesAvailableList.Count; j++)
            {
                PatchFile patchFile = patchFilesAvailableList[j];

                // Files with a ".z" extension, null names and names starting with "_" are never
                // reported missing.
                if (Path.GetExtension(patchFile.Patchfile) == ".z" || patchFile.Patchfile == null ||
                    patchFile.Patchfile.StartsWith("_"))
                {
                    continue;
                }

                // The match is a substring test against each line, so a longer path that contains
                // the same folder and name also counts as installed.
                bool patchInstalled =
                    patchFilesInstalled.Any(pi => pi.Contains(patchFile.GetDirAndFileName()));

                var nextPosition = j + 1;
                var hasSuccessivePatchFile = j < patchFilesAvailableList.Count - 1;

                if (!patchInstalled)
                {
                    missingPatchFiles.Add(patchFile);
                    continue;
                }
                // With the internal setting off, being in the list is enough. With it on, an
                // installed file is also compared with its target, unless a later entry brings the
                // same file.
                if (!Registry.Settings.GetInternalStatus())
                {
                    continue;
                }
                // The last entry has no later entries, so it is compared directly with its target;
                // the flag tells SourceAndTargetFileMatching whether the path contains "x86\".
                if (!hasSuccessivePatchFile)
                {
                    if (patchFile.SourceAndTargetFileMatching(patchFile.Patchfile.Contains("x86\\")))
                    {
                        continue;
                    }
                    missingPatchFiles.Add(patchFile);
                    continue;
                }

                // Case-insensitive name match against all later entries: if P1\a.dll and P2\a.dll
                // are both listed, P1's copy is skipped here and only P2's copy is compared with
                // the installed file.
                var successivePatchFiles =
                    patchFilesAvailableList.GetRange(nextPosition, patchFilesAvailableList.Count - nextPosition).Where(
                        c => (c.Patchfile.ToLower() == patchFile.Patchfile.ToLower()));

                if (successivePatchFiles.Any())
                {
                    continue;
                }
                if (patchFile.SourceAndTargetFileMatching(patchFile.Patchfile.Contains("x86\\")))
                {
                    continue;
                }
                missingPatchFiles.Add(patchFile);
            }

            // The count only changes the log text; the caller works from the returned list.
            var result = @Resources.AllPatchesInstalled;
            if (missingPatchFiles.Count > 0)
            {
                result = string.Format(@Resources.SomeFilesHasToBeInstalled, missingPatchFiles.Count);
            }
            Logging.Default.Info(result);

            return missingPatchFiles;
        }

        /// <summary>
        /// Staging pass that runs before any file is replaced. For each missing file it resolves
        /// the target path and proves write access by moving an existing target to
        /// "&lt;target&gt;_replacedByPatch" and back. It then copies the cached patch file to
        /// "&lt;target&gt;_&lt;PatchFolder&gt;", creating the folder if needed. On the first
        /// failure it logs the error, stores the message under "PatchesMessage" and returns false;
        /// copies staged before that stay where they are.
        /// </summary>
        public static bool CheckWriteAccessForPatches(
            string releaseName,
            List<PatchFile> missingPatchFiles,
            string installationFolder,
            string patchFolder)
        {
            var i = 0;

            IEnumerable<string> isInstallations = new List<string>();
            var hasIsInstallation = SideInstallation.HasSideInstallation(releaseName) && SideInstallation.GetSideInstallationsForReleaseName(releaseName, out isInstallations);

            foreach (var patchFile in missingPatchFiles)
            {
                i++;
                
                if (OnPatchProgress != null)
                {
                    OnPatchProgress(
                        null,
                        new PatchProgressEventargs(i, missingPatchFiles.Count, Resources.Copy + patchFile.Patchfile));
                }

                string installationFile = Path.Combine(installationFolder, patchFile.Patchfile);
                // With a side installation, targets containing "x86\" lose that segment, and the
                // release name in the path is replaced by the first side-installation name; for
                // example, "...\R1\x86\a.dll" becomes "...\S1\a.dll". CopyPatchFilesToInstallation
                // applies the same mapping, so both passes resolve the same paths.
                if (hasIsInstallation && installationFile.Contains(@"x86\"))
                {
                    installationFile = installationFile.Replace(@"x86\", "");
                    installationFile = installationFile.Replace(releaseName, isInstallations.First());
                }
                string patchFile1 = Path.Combine(patchFolder, patchFile.GetDirAndFileName());
                string replacedFile = installationFile + "_replacedByPatch";
                string replaceSrc = installationFile + "_" + patchFile.PatchFolder;

                try
                {
                    // A missing target needs no test, because the later install creates it. A
                    // leftover "_replacedByPatch" file is deleted first, so the move does not fail
                    // on an existing name.
                    if (File.Exists(installationFile))
                    {
                        if (File.Exists(replacedFile))
                        {
                            File.Delete(replacedFile);
                        }
                        // Moving away and back fails while the file stays locked; each move
                        // retries for up to ten seconds before giving up.
                        if (!MoveFileTillWriteable(installationFile, replacedFile) || !MoveFileTillWriteable(replacedFile, installationFile))
                        {
                            throw new IOException("No write access");
                        }
                    }


                   
                    // A leftover staged copy from an earlier attempt is deleted, so that
                    // File.Copy, called here without overwrite, succeeds.
                    if (File.Exists(replaceSrc))
                    {
                        File.Delete(replaceSrc);
                    }

                    var localpath = Path.GetDirectoryName(replaceSrc);

                    if (localpath != null && !Directory.Exists(localpath))
                    {
                        Directory.CreateDirectory(localpath);
                    }
                    File.Copy(patchFile1, replaceSrc);

                    // The folder prefixes are replaced with "..." to keep the log line short.
                    var c1 = installationFile.Replace(installationFolder, "...");
                    var c2 = patchFile1.Replace(patchFolder, "...");
                    Logging.Default.Info(String.Format("Replace checked {0} ----> {1}", c1, c2));
                }
                catch (Exception ex)
                {
                    Logging.Default.Error(ex);
                    
                    Functions.SetPatchResultToRegistry("PatchesMessage", ex.Message);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Install pass. For each missing file it moves the current target aside to
        /// "&lt;target&gt;_replacedByPatch", then moves the staged
        /// "&lt;target&gt;_&lt;PatchFolder&gt;" copy into place, then tries to delete the old file.
        /// It returns false as soon as a staged copy cannot be moved in or an exception occurs,
        /// storing the exception message under "PatchesMessage"; files replaced before that stay
        /// replaced.
        /// </summary>
        public static bool CopyPatchFilesToInstallation(
            string releaseName,
            List<PatchFile> missingPatchFiles,
            string installationFolder)
        {
            var i = 0;
            
            IEnumerable<string> isInstallations = new List<string>();
            var hasIsInstallation = SideInstallation.HasSideInstallation(releaseName) && SideInstallation.GetSideInstallationsForReleaseName(releaseName, out isInstallations);
            foreach (var patchFile in missingPatchFiles)
            {
                i++;
                if (OnPatchProgress != null)
                {
                    OnPatchProgress(
                        null,
                        new PatchProgressEventargs(i, missingPatchFiles.Count, Resources.Install + patchFile.Patchfile));
                }

                string installationFile = Path.Combine(installationFolder, patchFile.Patchfile);
                if (hasIsInstallation && installationFile.Contains(@"x86\"))
                {
                    installationFile = installationFile.Replace(@"x86\", "");
                    installationFile = installationFile.Replace(releaseName, isInstallations.First());
                }
                string replacedFile = installationFile + "_replacedByPatch";
                string replaceSrc = installationFile + "_" + patchFile.PatchFolder;

                try
                {
                    if (File.Exists(installationFile))
                    {
                        // If the target cannot be moved aside, the following move into place finds
                        // the name taken and the method returns false.
                        MoveFileTillWriteable(installationFile, replacedFile); //ignore failure
                    }

                    if (!MoveFileTillWriteable(replaceSrc, installationFile))
                    {
                        return false;
                    }


                    // A failed delete is only logged. The old file then stays as
                    // "_replacedByPatch" until CheckWriteAccessForPatches removes it on a later
                    // run.
                    if (File.Exists(replacedFile))
                    {
                        try
                        {
                            File.Delete(replacedFile);
                        }
                        catch (Exception ex)
                        {
                            Logging.Default.Warning("CopyPatchFilesToInstallation: " + ex);
                        }
                    }

                    var c1 = installationFile.Replace(installationFolder, "...");
                    var c2 = replaceSrc.Replace(installationFolder, "...");
                    Logging.Default.Info(String.Format("Replace done {0} ----> {1}", c2, c1));
                }
                catch (Exception ex)
                {
                    Logging.Default.Error("Installation: " + ex.Message);
                    Functions.SetPatchResultToRegistry("PatchesMessage", ex.Message);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Tries File.Move, waits one second after each failed attempt, and after each attempt
        /// checks whether more than maxTimeToWaitSeconds (10 by default) have passed since the
        /// start. On timeout it logs an error and returns false, so a file that stays locked gets
        /// about ten attempts.
        /// </summary>
        private static bool MoveFileTillWriteable(string source, string target, Int32 maxTimeToWaitSeconds = 10)
        {
            var moved = false;
            var tickCount = System.Environment.TickCount;
            do
            {
                try
                {
                    File.Move(source, target);
                    moved = true;
                }
                catch (Exception)
                {

                    Logging.Default.Warning("Moving file " + source + " to " + target + " failed. Try again in 1 second.");
                    Thread.Sleep(1000);
                }

                if ((System.Environment.TickCount - tickCount) > maxTimeToWaitSeconds * 1000)
                {
                    
                    Logging.Default.Error("Moving file failed after " + maxTimeToWaitSeconds + " seconds.");
                    return false;
                }
                
            } while (!moved);
            return true;
        }

        /// <summary>
        /// Shows the patch notes for a release, using the installed release when none is given. It
        /// collects every "_info.txt" under the release cache folder and swaps in English notes
        /// unless both language settings are 1031. It sorts the files descending and renders each
        /// one as a bold folder-name heading followed by its lines. It returns InstallPatchesByUser
        /// only when the dialog closes with OK; a missing cache folder or no info files shows a
        /// message box and returns NothingToDo.
        /// </summary>
        public static PatchInstallStatus ShowAvailable(
            IWin32Window owner,
            string releaseName,
            bool askForInstallation = true)
        {

            if (string.IsNullOrEmpty(releaseName))
            {
                releaseName = Release.GetInstalledReleaseName();
            }
            var cachePath = Path.Combine(Directories.GetZenneliaCachePath(), releaseName);

            if (!Directory.Exists(cachePath))
            {
                MessageBox.Show(Resources.NoPatchesFound);
                return PatchInstallStatus.NothingToDo;
            }
            var fileList = Directory.GetFiles(cachePath, "_info.txt", SearchOption.AllDirectories).ToList();

            if (fileList.Count == 0)
            {
                MessageBox.Show(Resources.NoPatchInformationFound);
                return PatchInstallStatus.NothingToDo;
            }

            if (
                Functions.GetZenneliaCuSettingsInt("LanguageShell", 0) != 1031 ||
                Functions.GetZenneliaCuSettingsInt("LanguageAdmin", 0) != 1031)
            {
                fileList = GetPatchInfoEnglish(fileList);
            }

            Files.DeleteFile(Path.Combine(Directories.GetTempPath(), "patch.html"));
            var html = new Html("000000", "f10", "FFFFFF");

            try
            {
                // An exception from the comparer only ends the sorting, and the files are still
                // shown.
                fileList.Sort(FileListComparerDesc);
            }
            catch
            {
            }

            foreach (var file in fileList)
            {
                var f = Path.GetDirectoryName(file);
                if (String.IsNullOrEmpty(f))
                {
                    continue;
                }
                // The heading is the last segment of the file's folder; for example,
                // "...\R1\P3\_info.txt" shows "P3".
                string pf = f.Substring(f.LastIndexOf(@"\", StringComparison.Ordinal) + 1);
                html.InsertText(@"<b>" + pf + @"</b>", @"f12", "");
                html.InsertText(@"</br>");

                foreach (var line in File.ReadAllLines(file))
                {
                    // Empty lines become line breaks, and all other lines are inserted as they
                    // are.
                    if (line.Length == 0)
                    {
                        html.InsertText(@"</br>");
                    }
                    else
                    {
                        html.InsertText(line);
                    }
                }
                html.InsertLine();
            }

            var hf = new ShowHtml(askForInstallation)
                               {
                                   webInfotext = html.HtmlString,
                                   Text = Resources.PatchInfo,
                                   Width = Screen.PrimaryScreen.WorkingArea.Width/3,
                                   Height = Screen.PrimaryScreen.WorkingArea.Height/2
                               };
            // The dialog sits one dialog width from the left edge and a tenth of its height from
            // the top; for example, a 1920x1040 working area gives a 640x520 dialog at (640, 52).
            hf.Left = hf.Width;
            hf.Top = hf.Height/10;

            return (hf.ShowDialog(owner) == DialogResult.OK) ? PatchInstallStatus.InstallPatchesByUser : PatchInstallStatus.NothingToDo;
        }

        /// <summary>
        /// Orders descending by ordinal comparison. Each entry is compared by its folder, or by its
        /// full path when its file name contains "patch" in any case, and entries with empty file
        /// names sort last. For example, "...\P3\_info.txt" comes before "...\P1\_info.txt" because
        /// "...\P3" orders after "...\P1".
        /// </summary>
        private static int FileListComparerDesc(string f1, string f2)
        {
            string f3 = Path.GetDirectoryName(f1);
            string f4 = Path.GetDirectoryName(f2);

            string fp1 = Path.GetFileName(f1);

            string fp2 = Path.GetFileName(f2);

            if (String.IsNullOrEmpty(fp1))
            {
                return 1;
            }
            if (String.IsNullOrEmpty(fp2))
            {
                return -1;
            }

            if (fp1.ToLowerInvariant().Contains(@"patch"))
            {
                f3 = f1;
            }
            if (fp2.ToLowerInvariant().Contains(@"patch"))
            {
                f4 = f2;
            }

            if (String.IsNullOrEmpty(f1))
            {
                return 1;
            }
            if (String.IsNullOrEmpty(f2))
            {
                return -1;
            }

            return -String.CompareOrdinal(f3, f4);
        }

        /// <summary>
        /// For each info file, this looks for "_&lt;folder&gt;_info_ENG.txt" in the same patch
        /// folder of the installed release's cache, downloading it from the release's server folder
        /// when it is absent. If the English file exists after that, it takes the original's place;
        /// otherwise the original stays. For example, "...\P2\_info.txt" maps to
        /// "...\P2\_P2_info_ENG.txt".
        /// </summary>
        private static List<string> GetPatchInfoEnglish(List<string> fileList)
        {
            List<string> newFileList = new List<string>();
            foreach (string file in fileList)
            {
                string folder = Path.GetDirectoryName(file);
                string patchFolder = Path.GetFileName(folder);
                string patchInfo = @"_" + patchFolder + @"_info_ENG.txt";
                string checkFile = Path.Combine(
                    Directories.GetZenneliaCachePath(),
                    Release.GetInstalledReleaseName(),
                    patchFolder,
                    patchInfo);

                if (!File.Exists(checkFile))
                {
                    DownloadFunctions.FileDownload(
                        Common.WebAddressCombine(
                            DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None),
                            Release.GetInstalledReleaseName(),
                            patchInfo),
                        checkFile);
                }
                string addFile = file;
                if (File.Exists(checkFile))
                {
                    addFile = checkFile;
                }
                newFileList.Add(addFile);
            }
            return newFileList;
        }


        #endregion

    }
}
