using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo.Dialogs;
using SelroVo.Enums;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Registry;
using SelroVo.TabViews;

namespace SelroVo.Installation
{
    /// <summary>
    /// Releases on the download server and the installed ones. The server's release folder holds
    /// the label of the next release (LabelRelease.ID, internal LabelRelease.ID.Intern), the list of
    /// releases (ReleaseList.txt), per release its zip "R-yyyy-n.zip", the help zips
    /// "R-yyyy-n_DEU.zip" etc., the label of its side installation "R-yyyy-n_SideRelease.ID" and a
    /// folder with patches, version and information files.
    /// </summary>
    public static class Release
    {
        /// <summary>
        /// Handlers get a null sender, because the class is static and has no instance to pass.
        /// </summary>
        public delegate void ReleaseCheckCompletedEventHandler(object sender, ReleaseCheckCompletedEventargs e);

        public delegate void ReleaseInstallationCompletedEventHandler();

        public static event EventHandler<ReleaseActivatedEventArgs> ReleaseActivated;

        public static event EventHandler SetQualifiedReleaseCompleted;

        private const string ReleaseListFile = "ReleaseList.txt";
        private const string ReleaseStatusFile = "ReleaseStatus.ID";
        private const string FirstSQLiteRelease = "R-2023-1";
        private const string SuffixX86 = "-x86";

        /// <summary>
        /// Per action: text, run by the admin program, order in the action list (0 = in front,
        /// above 100 = not in autoexec), unpack into the unpacked release.
        /// </summary>
        private static readonly Dictionary<ActionType, (string Text, bool Admin, int Order, bool UnpackToRelease)> Actions =
            new Dictionary<ActionType, (string, bool, int, bool)>
            {
                { ActionType.ClearReleaseCacheFolder, ("Installationscache leeren", false, 5, false) },
                { ActionType.CheckRelease, ("Release prüfen", false, 8, false) },
                { ActionType.DownloadRelease, ("Release herunterladen", false, 10, false) },
                { ActionType.DownloadGermanHelp, ("Deutsche Hilfe herunterladen", false, 11, false) },
                { ActionType.DownloadEnglishHelp, ("Englische Hilfe herunterladen", false, 12, false) },
                { ActionType.DownloadGermanHelpFull, ("Deutsche Hilfe (vollständig) herunterladen", false, 13, false) },
                { ActionType.DownloadEnglishHelpFull, ("Englische Hilfe (vollständig) herunterladen", false, 14, false) },
                { ActionType.DownloadReleaseSideInstallation, ("Nebeninstallation herunterladen", false, 15, false) },
                { ActionType.DownloadDcFoundation, ("DC-Grundbaustatik herunterladen", false, 16, false) },
                { ActionType.DownloadDcSoil, ("DC-Bodenmechanik herunterladen", false, 17, false) },
                { ActionType.PrepareComponents, ("Komponente herunterladen", false, 18, false) },
                { ActionType.UnpackRelease, ("Release entpacken", false, 20, false) },
                { ActionType.UnpackGermanHelp, ("Deutsche Hilfe entpacken", false, 21, true) },
                { ActionType.UnpackEnglishHelp, ("Englische Hilfe entpacken", false, 22, true) },
                { ActionType.UnpackGermanHelpFull, ("Deutsche Hilfe (vollständig) entpacken", false, 23, true) },
                { ActionType.UnpackEnglishHelpFull, ("Englische Hilfe (vollständig) entpacken", false, 24, true) },
                { ActionType.UnpackReleaseSideInstallation, ("Nebeninstallation entpacken", false, 25, false) },
                { ActionType.CopyRelease, ("Release kopieren", true, 30, false) },
                { ActionType.CopyHelpFiles, ("Hilfedateien kopieren", true, 31, false) },
                { ActionType.CopyReleaseSideInstallation, ("Nebeninstallation kopieren", true, 32, false) },
                { ActionType.InstallComponents, ("Komponenten installieren", true, 40, false) },
                { ActionType.ReinstallZenneliaBase, ("Zennelia-Basis neu installieren", true, 41, false) },
                { ActionType.UnregisterActiveReleaseSideInstallation, ("Aktive Nebeninstallation deregistrieren", true, 50, false) },
                { ActionType.UnregisterActiveRelease, ("Aktives Release deregistrieren", true, 51, false) },
                { ActionType.SetHklm, ("Einstellungen setzen", true, 55, false) },
                { ActionType.RegisterRelease, ("Release registrieren", true, 60, false) },
                { ActionType.ActivateSideReleaseAsRelease, ("Nebeninstallation als Release aktivieren", true, 61, false) },
                { ActionType.RegisterReleaseSideInstallation, ("Nebeninstallation registrieren", true, 62, false) },
                { ActionType.AddSideInstallation, ("Nebeninstallation eintragen", true, 65, false) },
                { ActionType.AddBetaSideInstallation, ("Beta-Nebeninstallation eintragen", true, 66, false) },
                { ActionType.InstallDcFoundation, ("DC-Grundbaustatik installieren", true, 70, false) },
                { ActionType.InstallDcSoil, ("DC-Bodenmechanik installieren", true, 71, false) },
                { ActionType.CheckDatabases, ("Datenbanken prüfen", false, 80, false) },
                { ActionType.PatchCheck, ("Patches prüfen", false, 90, false) },
                { ActionType.PatchInstallation, ("Patches installieren", false, 91, false) },
            };

        /// <summary>
        /// The active release (HKLM Directories current); defaultName when there is none.
        /// </summary>
        public static string GetInstalledReleaseName(string defaultName = null)
        {
            string current = Functions.GetZenneliaLmDirectories(Constants.RegItemCurrentInstallation);
            // The trailing separator is trimmed first, so "C:\Zennelia\R-2024-1\" yields
            // "R-2024-1" and not an empty last segment.
            return string.IsNullOrEmpty(current) ? defaultName : current.TrimEnd('\\', '/').Split('\\', '/').Last();
        }

        public static InstallAction GetInstallAction(ActionType actionType, int subIndex = 0)
        {
            if (!Actions.TryGetValue(actionType, out var action))
            {
                // An action type missing from the table still gets an action: its enum name as
                // text, no admin, order 0 (in front) and no unpacking into the release.
                action = (actionType.ToString(), false, 0, false);
            }

            return new InstallAction(action.Text, actionType, action.Admin, true, action.Order, action.UnpackToRelease) { SubIndex = subIndex };
        }

        /// <summary>
        /// Name of the newest release on the download server (or its local copy); null when it
        /// cannot be had.
        /// </summary>
        public static string GetNextReleaseNameFromDownload()
        {
            // Machines with internal status read the internal label, so they can be offered a
            // different next release than public ones.
            string label = Registry.Settings.GetInternalStatus() ? Constants.LabelFileInternal : Constants.LabelFilePublic;
            return ReadFirstLine(DownloadFunctions.GetDownLoadAddress() + label);
        }

        public static string GetSideInstallationNameFromDownload(string releaseName)
        {
            return ReadFirstLine(DownloadFunctions.GetDownLoadAddress() + string.Format(Constants.LabelFileSideInstallationPublic, releaseName));
        }

        public static List<string> GetAvailableReleaseList()
        {
            string file = DownloadToTemp(DownloadFunctions.GetDownLoadAddress() + ReleaseListFile);
            if (file == null)
            {
                return new List<string>();
            }

            // Surrounding whitespace and blank lines are dropped. The temp copy is deleted once it
            // has been read.
            List<string> releases = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            Files.DeleteFile(file);
            return releases;
        }

        /// <summary>
        /// The release a USB stick holds (the label in its root); null when none.
        /// </summary>
        public static string GetReleaseFromStick(string drive)
        {
            string label = Path.Combine(drive, Constants.LabelFilePublic);
            // This is the first non-blank trimmed line. An empty label file gives null just as a
            // missing one does.
            return File.Exists(label) ? File.ReadLines(label).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) : null;
        }

        /// <summary>
        /// The zip of the release, of one of its help packages (DEU, DEU-PDD, ENG, ENG-PDD) or
        /// the special file given instead.
        /// </summary>
        public static string GetReleaseWebFileName(string releaseName, string addonFile = null, string specialFile = null)
        {
            if (!string.IsNullOrEmpty(specialFile))
            {
                return specialFile;
            }

            // "R-2024-1" with "DEU" gives "R-2024-1_DEU.zip"; without an addon it gives
            // "R-2024-1.zip".
            return releaseName + (string.IsNullOrEmpty(addonFile) ? "" : "_" + addonFile) + ".zip";
        }

        /// <summary>
        /// File of the release folder with the release name and its patch level, "R-2024-1/P3".
        /// </summary>
        public static string GetReleaseStatusFile(string releaseName, string releaseFolder)
        {
            // An empty folder falls back to the release's installation folder.
            return Path.Combine(string.IsNullOrEmpty(releaseFolder) ? Directories.GetInstallationFolder(releaseName) : releaseFolder, ReleaseStatusFile);
        }

        public static void SetQualifiedReleaseName(string releaseName, string releaseFolder, int patchLevel)
        {
            try
            {
                // This overwrites the file with, for example, "R-2024-1/P3"; a failed write is
                // only logged.
                File.WriteAllText(GetReleaseStatusFile(releaseName, releaseFolder), releaseName + "/P" + patchLevel);
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("SetQualifiedReleaseName: " + ex.Message);
            }

            // The event is raised even when the write failed.
            SetQualifiedReleaseCompleted?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// A 64-bit release needs a 64-bit Windows; "-x86" releases run on both.
        /// </summary>
        public static bool CanInstall64BitRelease(string releaseName)
        {
            // The "-x86" check ignores case, so such a release passes on any Windows.
            if (releaseName.EndsWith(SuffixX86, StringComparison.OrdinalIgnoreCase) || System.Environment.Is64BitOperatingSystem)
            {
                return true;
            }

            MessageBox.Show("Das Release " + releaseName + " benötigt ein 64-Bit-Windows.");
            return false;
        }

        /// <summary>
        /// Windows older than Windows 8 is not supported.
        /// </summary>
        public static bool CheckOsSupported()
        {
            OperatingSystem os = System.Environment.OSVersion;
            // Version 6.2 is Windows 8. Platforms other than Win32NT are not checked and pass.
            if (os.Platform == PlatformID.Win32NT && os.Version < new Version(6, 2))
            {
                MessageBox.Show("Dieses Betriebssystem wird nicht mehr unterstützt.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases before R-2023-1 cannot use SQLite databases; false with a used SQLite
        /// connection.
        /// </summary>
        public static bool SQLiteCompatible(string releaseName)
        {
            // Ordinal comparison of "R-yyyy-n" names: "R-2022-3" < "R-2023-1" <= "R-2023-1-x86" <
            // "R-2024-1". A release from R-2023-1 on needs no connection check.
            if (string.CompareOrdinal(releaseName, FirstSQLiteRelease) >= 0)
            {
                return true;
            }

            try
            {
                if (!Database.XmlFunctions.GetConnectionList().Any(c => c.IsUsed && c.Provider == Database.Constants.SQLiteProvider))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An unreadable connection list does not block the installation; it counts as
                // compatible.
                Logging.Default.Warning("SQLiteCompatible: " + ex.Message);
                return true;
            }

            MessageBox.Show("Das Release " + releaseName + " kann die verwendete SQLite-Datenbank nicht öffnen.");
            return false;
        }

        public static bool IsReleaseOlderThan(string releaseName)
        {
            string installed = GetInstalledReleaseName();
            // With no active release this is false.
            return !string.IsNullOrEmpty(installed) && string.CompareOrdinal(installed, releaseName) < 0;
        }

        /// <summary>
        /// Lets the release's FCC.exe adapt the installation (/registerStart, /registerDone,
        /// /sendreleaseinformation).
        /// </summary>
        public static void InstallationAdaptation(string argument, string releaseFolder)
        {
            // A null folder leaves the bare file name, which File.Exists resolves against the
            // current directory.
            string fcc = Path.Combine(releaseFolder ?? string.Empty, Constants.ProgramFCC);
            if (!File.Exists(fcc))
            {
                Logging.Default.Info("InstallationAdaptation: not found " + fcc);
                return;
            }

            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(fcc, argument) { WorkingDirectory = releaseFolder, UseShellExecute = false }))
                {
                    // The wait is at most 60 s. A process still running is only logged and is
                    // neither killed nor waited for further.
                    if (!process.WaitForExit(60000))
                    {
                        Logging.Default.Warning("InstallationAdaptation " + argument + " still runs");
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("InstallationAdaptation " + argument + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Queues the native images of the installed assemblies for update.
        /// </summary>
        public static void NGEN_Opimization()
        {
            string ngen = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
            if (!File.Exists(ngen))
            {
                Logging.Default.Info("NGEN not available: " + ngen);
                return;
            }

            try
            {
                // Process.Start can return null, which the null-conditional guards. The wait has
                // no timeout.
                Process.Start(new ProcessStartInfo(ngen, "update /queue") { UseShellExecute = false, CreateNoWindow = true })?.WaitForExit();
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("NGEN: " + ex.Message);
            }
        }

        public static void SetReleaseActivated(bool checkForUpdates)
        {
            ReleaseActivated?.Invoke(null, new ReleaseActivatedEventArgs(checkForUpdates));
        }

        /// <summary>
        /// Takes a local download folder set for the machine (HKLM Management DownloadLocal) over
        /// into the user's settings, once.
        /// </summary>
        public static void SetLocalServerDefault()
        {
            // The imported flag makes this a one-time step. It is set last, so a folder that is
            // not allowed is checked again on the next call.
            if (Functions.GetZenneliaCuManagementInt(Constants.RegItemDownloadLocalImported) == 1)
            {
                return;
            }

            string folder = Functions.GetRegValue(Constants.KeyZenneliaManagement, Constants.RegItemDownloadLocal, RegistryHive.LocalMachine);
            if (!LocalServer.IsAllowed(folder, false))
            {
                return;
            }

            // Only a folder LocalServer accepts reaches the user's settings.
            Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocal, folder);
            Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocalEnabled, 1);
            Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocalImported, 1);
        }

        public static void ShowReleaseInfo(IWin32Window owner, string releaseName, bool askForInstallation = false)
        {
            ShowInfo(owner, releaseName, releaseName, askForInstallation);
        }

        public static void ShowReleaseInfoDC(IWin32Window owner, string releaseName, bool foundation)
        {
            ShowInfo(owner, releaseName, foundation ? "DC-Grundbaustatik" : "DC-Bodenmechanik", false);
        }

        /// <summary>
        /// Takes the active release out of the registration; with removePrograms the installed
        /// releases are deleted too, with removeAll also the Zennelia cache.
        /// </summary>
        public static void UninstallZennelia(bool removePrograms, bool removeAll)
        {
            string releaseName = GetInstalledReleaseName();
            string releaseFolder = Directories.GetInstalledReleaseFolder();
            if (!string.IsNullOrEmpty(releaseName) && Directory.Exists(releaseFolder))
            {
                using (ManualResetEvent completed = new ManualResetEvent(false))
                {
                    // The callback sets the event and WaitOne blocks until the registration
                    // reports completion. Only then are the HKLM entries below removed.
                    new RegisterRelease(releaseName, releaseFolder, null, () => completed.Set(), null, null, true) { RegOption = false }.DoRegister(true);
                    completed.WaitOne();
                }
            }

            // Both the 64-bit and the x86 current-installation entries are removed.
            Functions.DeleteEntryLM(Constants.KeyZenneliaDirectories, Constants.RegItemCurrentInstallation);
            Functions.DeleteEntryLM(Constants.KeyZenneliaDirectories, Constants.RegItemCurrentx86Installation);
            if (removePrograms)
            {
                foreach (string label in InstallationsView.GetInstalledReleaseList(true))
                {
                    // Each entry is a file path; the folder that contains it is deleted.
                    Directories.DeleteDirectory(Path.GetDirectoryName(label));
                }
            }

            if (removeAll)
            {
                Directories.ClearZenneliaCacheFolder();
            }
        }

        /// <summary>
        /// Compares the next release with the active one; the message of an available update is
        /// the name of the next release.
        /// </summary>
        public static void UpdateAvailable(string nextReleaseName, ReleaseCheckCompletedEventHandler releaseCheckCompleted = null)
        {
            string installed = GetInstalledReleaseName();
            ReleaseCheckCompletedEventargs result;
            if (string.IsNullOrEmpty(nextReleaseName))
            {
                result = new ReleaseCheckCompletedEventargs(ReleaseCheckStatus.Error, Properties.Resources.ReleaseInformationNotFound);
            }
            else if (string.IsNullOrEmpty(installed) || string.CompareOrdinal(installed.Replace(SuffixX86, ""), nextReleaseName) < 0)
            {
                result = new ReleaseCheckCompletedEventargs(ReleaseCheckStatus.UpdateAvailable, nextReleaseName);
            }
            else
            {
                result = new ReleaseCheckCompletedEventargs(ReleaseCheckStatus.Ok, string.Empty);
            }

            // The log line is written for every outcome, including the error case.
            Logging.Default.Info("Release check " + installed + " / " + nextReleaseName + ": " + result.ReleaseStatus);
            releaseCheckCompleted?.Invoke(null, result);
        }

        /// <summary>
        /// Shows the information text "_&lt;name&gt;_info.txt" (English "_&lt;name&gt;_info_ENG.txt")
        /// of the release's server folder.
        /// </summary>
        private static void ShowInfo(IWin32Window owner, string releaseName, string name, bool askForInstallation)
        {
            // For release "R-2024-1" this is "_R-2024-1_info.txt", or "_R-2024-1_info_ENG.txt"
            // outside the German UI.
            string infoFile = "_" + name + "_info" + (Localization.IsGermanAdminUI() ? "" : "_ENG") + ".txt";
            // The server folder is named without "-x86", so an x86 release shows the information
            // of its 64-bit counterpart.
            string file = DownloadToTemp(Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), releaseName.Replace(SuffixX86, ""), infoFile));
            if (file == null)
            {
                MessageBox.Show(owner, "Keine Informationen zu " + name + " gefunden.");
                return;
            }

            Html html = new Html("000000", "f10", "FFFFFF");
            html.InsertText("<b>" + name + "</b>", "f12");
            html.InsertText("</br>");
            foreach (string line in File.ReadAllLines(file))
            {
                // Empty lines become explicit line breaks; other lines are inserted as they are,
                // markup included.
                html.InsertText(line.Length == 0 ? "</br>" : line);
            }

            // The temp file is deleted before the dialog opens; the text is already held in html.
            Files.DeleteFile(file);
            using (ShowHtml dialog = new ShowHtml(askForInstallation) { webInfotext = html.HtmlString, Text = name })
            {
                dialog.ShowDialog(owner);
            }
        }

        private static string ReadFirstLine(string url)
        {
            string file = DownloadToTemp(url);
            if (file == null)
            {
                return null;
            }

            string line = File.ReadLines(file).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            Files.DeleteFile(file);
            return line;
        }

        /// <summary>
        /// Downloads into a new temp file; null when nothing came.
        /// </summary>
        private static string DownloadToTemp(string url)
        {
            // The GUID prefix keeps parallel or repeated downloads of the same name apart:
            // ".../ReleaseList.txt" becomes "<32 hex digits>_ReleaseList.txt". When there is no
            // separator, LastIndexOfAny gives -1 and the whole URL is used as the name.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + url.Substring(url.LastIndexOfAny(new[] { '/', '\\' }) + 1));
            DownloadFunctions.FileDownload(url, file, true, true);
            // The existence of the file is the only success test here.
            return File.Exists(file) ? file : null;
        }
    }
}
