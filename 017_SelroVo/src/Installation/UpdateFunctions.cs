/*
 * Checks for, downloads and runs updates for the main installer package (FSO), the two DC add-on
 * products, the next release and patches, and reports results through events and callbacks. The
 * constructor records a removable-disk install source in the registry, checks local download
 * settings and caches the installed release name, which the FSO and patch checks use as their
 * default release. FSO checks download a per-release version text file and compare its first line
 * with the executing assembly's version. Installation downloads a matching msi, runs it, waits for
 * it, checks again and resets FSO registry flags. Several public methods do their work on
 * Task.Factory tasks, so handlers can run on a background thread.
 */
using SelroVo.Dialogs;
using SelroVo.Enums;
using SelroVo.Net;
using SelroVo.Registry;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using static SelroVo.Helper.Common;
using static SelroVo.Helper.Localization;
using static SelroVo.Helper.NativeMethods;
using static SelroVo.IO.Directories;

namespace SelroVo.Installation
{
    public class UpdateFunctions
    {
        /// <summary>
        /// Installed release name, read once in the constructor; it is not refreshed if a later
        /// installation changes the installed release.
        /// </summary>
        private readonly string _releaseName;
        /// <summary>
        /// Passed on to each InstallationMonitor created in StartNextInstallation; it is a public
        /// field, so callers assign or replace it directly.
        /// </summary>
        public Release.ReleaseInstallationCompletedEventHandler ReleaseInstallationCompleted;

        public UpdateFunctions()
        {
            // Check if Removabledisks are available
            if (GetRemovableDiskStatus())
            {
                // When a removable disk is present, its path is stored under "TempInstallFrom";
                // otherwise that value is deleted so an earlier disk path does not remain.
                Functions.SetZenneliaCuManagement("TempInstallFrom", GetRemovableDisk());
            }
            else
            {
                Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Management", "TempInstallFrom");
            }
            DownloadFunctions.CheckLocalDownloadSettings();
            _releaseName = Release.GetInstalledReleaseName();
        }

        public event EventHandler<DCCheckCompletedEventArgs> OnDcUpdateCheckCompleted;
        /// <summary>
        /// Runs on a task and raises OnDcUpdateCheckCompleted once, after both products are
        /// checked; a product that is not installed keeps its default status in the event args.
        /// </summary>
        public void CheckDCUpdateAvailable()
        {
            Task.Factory.StartNew(() =>
            {
                var evtArgs = new DCCheckCompletedEventArgs();
                // true selects the foundation product's names in IsDcInstalled; the soil check
                // below passes false.
                if (IsDcInstalled(true, out var installedVersionFoundation, out _))
                {
                    const string version = "DC-Grundbaustatik.version";
                    evtArgs.FoundationInstallationStatus = GetDcVersionStatus(
                        version, installedVersionFoundation
                    );
                }

                if (IsDcInstalled(false, out var installedVersionSoil, out _))
                {
                    const string version = "DC-Bodenmechanik.version";
                    evtArgs.SoilInstallationStatus =
                        GetDcVersionStatus(version, installedVersionSoil);
                }

                OnDcUpdateCheckCompleted?.Invoke(this, evtArgs);
            });
        }

        /// <summary>
        /// The version file's URL is the download base address, then the installed release name
        /// with "-x86" removed, then "/" and the file name; for release "R1-x86" that is base +
        /// "R1/" + versionFile. A missing or empty downloaded file counts as Ok. The first line is
        /// parsed as a Version, and only a remote version strictly greater than the local one gives
        /// UpdateRequired: remote 2.1.0 against local 2.0.5 is an update, while an equal version is
        /// Ok. A first line that is not a version string makes the Version constructor throw, and
        /// this method does not catch it.
        /// </summary>
        private static InstallationStatus GetDcVersionStatus(string versionFile, Version versionLocal)
        {
            var remoteFile =
                WebAddressCombine(
                        DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false) +
                            Release.GetInstalledReleaseName().Replace("-x86", "") + "/",
                    versionFile
                );

            var localFile = Path.Combine(GetZenneliaCachePath(), versionFile);
            DownloadFunctions.FileDownload(remoteFile, localFile, true, true);
            if (File.Exists(localFile))
            {
                var content = File.ReadAllLines(localFile);
                if (content.Length == 0)
                {
                    return InstallationStatus.Ok;
                }

                var dcVersion = new Version(content[0]);
                if (dcVersion.CompareTo(versionLocal) > 0)
                {
                    return InstallationStatus.UpdateRequired;
                }
            }

            return InstallationStatus.Ok;
        }

        /// <summary>
        /// Searches the 32-bit view of the machine-wide uninstall key and matches DisplayName
        /// against German, English and French product names. The first match that has a
        /// DisplayVersion wins, and its subkey name is returned as productCode, which UninstallDC
        /// passes to msiexec /x.
        /// </summary>
        public static bool IsDcInstalled(bool foundation, out Version version, out string productCode)
        {
            version = null;
            productCode = null;
            var uninstallKey = Functions.GetRegistryBaseKey(
                "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
                false,
                Microsoft.Win32.RegistryHive.LocalMachine,
                Microsoft.Win32.RegistryView.Registry32
            );
            if (uninstallKey == null)
            {
                return false;
            }

            foreach (var subKeyName in uninstallKey.GetSubKeyNames())
            {
                var subKey = uninstallKey.OpenSubKey(subKeyName);
                if (subKey != null)
                {
                    var value = subKey.GetValue("DisplayName");
                    if (value != null)
                    {
                        var name = value.ToString();
                        if (name == (foundation ? "DC-Grundbaustatik" : "DC-Bodenmechanik") ||
                            name == (foundation ? "DC-Foundation" : "DC-Soil") ||
                            name == (foundation ? "DC-Fondations" : "DC-Sol")
                        )
                        {
                            var v = subKey.GetValue("DisplayVersion");
                            if (v == null)
                            {
                                // A matching entry without DisplayVersion is skipped, so another
                                // matching entry can still be found later in the loop.
                                continue;
                            }

                            version = new Version(v.ToString());
                            productCode = subKeyName;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void CheckFsnAsync(bool nextRelease = false)
        {
            // A value of 0 suspends the check: Ok is reported synchronously and no task starts.
            // CheckForNextRelease needs exactly 2, so a value of 1 allows this check but not the
            // next-release check.
            if (Functions.GetZenneliaCuSettingsInt("InternetCheckStatus", 0) == 0)
            {
                OnFsoCheckCompleted?.Invoke(this,
                    new FsoCheckCompletedEventArgs(InstallationStatus.Ok,
                        Properties.Resources.InternetCheckFSNSuspended
                    )
                );
                return;
            }

            string releaseName = _releaseName;
            if (nextRelease)
            {
                // The next release name is resolved on the caller's thread, before the task
                // starts.
                releaseName = Release.GetNextReleaseNameFromDownload();
            }

            Task.Factory.StartNew(() => { CheckFsoUpdateAvailable(releaseName); });
        }

        public void CheckAndInstallFsoAsync(bool nextRelease = false, bool exitApplication = false)
        {
            string releaseName = _releaseName;
            if (nextRelease)
            {
                releaseName = Release.GetNextReleaseNameFromDownload();
            }

            Task.Factory.StartNew(() =>
            {
                InstallAndUpdateFso(releaseName, exitApplication);
            });
        }

        /// <summary>
        /// In normal mode the version file and the msi are downloaded. In silent mode both are read
        /// from installationToFrom (the version file from its "FSN" subfolder), and the msi is run
        /// quietly into installationTo. Each return path reports through FsoCheckCompleted,
        /// including caught exceptions, except for the exitApplication path, which ends the
        /// process.
        /// </summary>
        public void InstallAndUpdateFso(string releaseName, bool exitApplication = false, bool silentMode = false, string installationTo = "", string installationToFrom = "")
        {
            try
            {
                // Default package name, used unless the version file has exactly two lines.
                string msiFile = "SelvoTor.msi";

                string localState;
                if (!silentMode)
                {
                    localState = GetFsoVersionCheckFile(releaseName);
                }
                else
                {
                    localState = GetFsoVersionCheckFile(releaseName, Path.Combine(installationToFrom, "FSN"));
                }
                if (!File.Exists(localState))
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.Ok,
                        Properties.Resources.ZenneliaSystemManagerVersioninfoNotFound));
                    return;
                }

                var rc = CheckFsnUpdateRequired(localState);
                if (rc.ResultStatus == InstallationStatus.Ok)
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(rc.ResultStatus,
                        Properties.Resources.SelvoTorIsUpToDate));
                    return;
                }

                if (rc.ResultStatus == InstallationStatus.ErrorMessage)
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(rc.ResultStatus,
                        Properties.Resources.ErrorUpdateCheck));
                    return;
                }

                var content = File.ReadAllLines(localState);
                // Only a two-line file overrides the package: its second line is a relative path
                // with slashes turned into backslashes, so "setup/SelvoTor.msi" becomes
                // "setup\SelvoTor.msi". Files with one line or more than two lines keep the
                // default.
                if (content.Length == 2)
                {
                    msiFile = content[1].Replace("/", "\\");
                }

                string msiDownloadAddress;
                string msiLocalPath;

                if (!silentMode)
                {
                    {
                        var temppath1 =
                            WebAddressCombine(
                                    DownloadFunctions.GetDownLoadAddress(
                                        DownloadFunctions.DownLoadBasePath.None, false
                                    ), msiFile
                                )
                            ;
                        var temppath2 = Path.Combine(GetApplicationTempPath(), msiFile);
                        // For a non-German admin UI a localized package is tried ("SelvoTor.msi"
                        // becomes "SelvoTor_fr.msi" under a French UI, otherwise "_en.msi"). The
                        // remote and local names switch together, and only when that package
                        // exists on the server; otherwise the base package is used.
                        if (!IsGermanAdminUI())
                        {
                            var msi = WebAddressCombine(
                                    DownloadFunctions.GetDownLoadAddress(
                                        DownloadFunctions.DownLoadBasePath.None, false
                                    ), msiFile.Replace(
                                        ".msi", IsFrenchAdminUI() ? "_fr.msi" : "_en.msi"
                                    )
                                )
                                ;
                            if (DownloadFunctions.DownloadExists(msi))
                            {
                                temppath2 = temppath2.Replace(
                                    ".msi", IsFrenchAdminUI() ? "_fr.msi" : "_en.msi"
                                );
                                temppath1 = msi;
                            }
                        }

                        msiDownloadAddress = temppath1;
                        msiLocalPath = temppath2;
                        DownloadFunctions.FileDownload(msiDownloadAddress, msiLocalPath, true, true);
                    }
                }
                else
                {
                    // Silent mode does no download and expects the package to be in the source
                    // folder already.
                    msiLocalPath = Path.Combine(installationToFrom, msiFile);
                }

                if (!File.Exists(msiLocalPath))
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.MsiNotFound,
                        Properties.Resources.ZenneliaSystemManagerInstallFileNotFound));
                    return;
                }

                var p = new Process {StartInfo = {FileName = msiLocalPath}};
                if (silentMode)
                {
                    // Quotes are stripped from installationTo so that it cannot end the quoted
                    // TARGETDIR value early; a null installationTo gives an empty TARGETDIR.
                    p.StartInfo.Arguments = "/quiet /norestart TARGETDIR=\"" + installationTo?.Replace("\"", "") + "\"";
                }

                p.Start();
                // The process ends right after starting the installer, so no completion event is
                // raised and the FSO registry values below are not reset.
                if (exitApplication)
                {
                    CheckProcess.KillFsoProcesses();
                    System.Environment.Exit(0);
                }

                p.WaitForExit();

                // The same version file is checked again after the installer exits, and the result
                // is mapped to a message by SetMessage.
                rc = CheckFsnUpdateRequired(localState);
                var msg = SetMessage(rc);
                FsoCheckCompleted(new FsoCheckCompletedEventArgs(rc.ResultStatus, msg));
                // The three FSO management values are cleared whatever status the second check
                // returned.
                Functions.SetZenneliaCuManagement("FSOPending", string.Empty);
                Functions.SetZenneliaCuManagement("FSOStatus", 0);
                Functions.SetZenneliaCuManagement("FSORequired", string.Empty);
            }
            catch (Exception ex)
            {
                FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.ErrorMessage,
                    ex.Message));
            }
        }

        public event EventHandler<FsoCheckCompletedEventArgs> OnFsoCheckCompleted;
        /// <summary>
        /// Reports a missing assembly version (MsiNotFound) as Ok with an empty message. Otherwise
        /// it adds the installed and required versions to the message; after an ErrorMessage result
        /// both are null, so the brackets stay empty.
        /// </summary>
        public void CheckFsoUpdateAvailable(string releaseName)
        {
            try
            {
                string localState = GetFsoVersionCheckFile(releaseName);
                if (!File.Exists(localState))
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.Ok,
                        Properties.Resources.ZenneliaSystemManagerVersioninfoNotFound));
                    return;
                }

                var rc = CheckFsnUpdateRequired(localState);
                if (rc.ResultStatus == InstallationStatus.MsiNotFound)
                {
                    FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.Ok, ""));
                    return;
                }

                string msg = SetMessage(rc);
                msg += Environment.NewLine +
                       $"Installiert ist [{rc.MsiVersion}]" + Environment.NewLine +
                       $"Neue Version ist [{rc.RequiredVersion}]";
                FsoCheckCompleted(new FsoCheckCompletedEventArgs(rc.ResultStatus, msg));
            }
            catch (Exception ex)
            {
                FsoCheckCompleted(new FsoCheckCompletedEventArgs(InstallationStatus.ErrorMessage,
                    ex.Message));
                return;
            }
        }

        private void FsoCheckCompleted(FsoCheckCompletedEventArgs args)
        {
            // Handlers receive a null sender, not this instance.
            OnFsoCheckCompleted?.Invoke(null, args);
        }

        /// <summary>
        /// When fsoMsiDir is given, the path inside it is returned and nothing is downloaded.
        /// Otherwise the name is "FSO.&lt;release&gt;.txt" (for release "R5", "FSO.R5.txt"), or
        /// "FSO.internal.txt" under internal status, downloaded into LocalAppData\ZENNELIA. Callers
        /// check File.Exists on the result, because the file may not be there after the download.
        /// </summary>
        private string GetFsoVersionCheckFile(string releaseName, string fsoMsiDir = "")
        {
            string versionFile = $"FSO.{releaseName}.txt";
            if (!string.IsNullOrEmpty(fsoMsiDir))
            {
                return Path.Combine(fsoMsiDir, versionFile);
            }
            if (Registry.Settings.GetInternalStatus())
            {
                versionFile = "FSO.internal.txt";
            }

            var remoteFile =
                DownloadFunctions.GetDownloadAddressFsn() + versionFile;
            var localFile = Path.Combine(GetApplicationTempPath(), versionFile);
            DownloadFunctions.FileDownload(remoteFile, localFile, true, false);
            return localFile;
        }

        /// <summary>
        /// MsiNotFound and InstallationRequired share one message. ErrorMessage and any other
        /// status fall through to the unknown-status text.
        /// </summary>
        private string SetMessage(FsoCheckResult rc)
        {
            switch (rc.ResultStatus)
            {
                case InstallationStatus.Ok:

                    return Properties.Resources.ZenneliaSystemManagerIsUpToDate;

                case InstallationStatus.MsiNotFound:
                case InstallationStatus.InstallationRequired:
                    return Properties.Resources.ZenneliaSystemManagerMustBeInstalled;

                case InstallationStatus.UpdateRejected:
                    return Properties.Resources.ZenneliaSystemManagerUpdateCancelled;

                case InstallationStatus.UpdateRequired:
                    return Properties.Resources.ZenneliaSystemManagerUpdateRequired;

                default:
                    return Properties.Resources.ZenneliaSystemManagerUnknownCheckStatus;
            }
        }

        private static string GetApplicationTempPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "ZENNELIA"
            );
        }

        private FsoCheckResult CheckFsnUpdateRequired(string versionFile)
        {
            try
            {
                string msiAppVersionString = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version
                    .ToString();
                if (string.IsNullOrEmpty(msiAppVersionString))
                {
                    return new FsoCheckResult(InstallationStatus.MsiNotFound);
                }

                string[] readText = File.ReadAllLines(versionFile);
                if (readText.Length == 0 || string.IsNullOrEmpty(readText[0]))
                {
                    Logging.Default.Error("Invalid FSO Label Id: " + versionFile);
                    return new FsoCheckResult(InstallationStatus.ErrorMessage);
                }

                var fsoVersion = new Version(readText[0]);

                Version msiAppVersion = null;
                if (!string.IsNullOrEmpty(msiAppVersionString))
                {
                    msiAppVersion = new Version(msiAppVersionString);
                }


                var rc = new FsoCheckResult(InstallationStatus.UpdateRequired)
                {
                    RequiredVersion = fsoVersion,
                    MsiVersion = msiAppVersion
                };
                // Both versions are set whatever the result, so callers can show them.
                if (msiAppVersion >= fsoVersion)
                {
                    rc.ResultStatus = InstallationStatus.Ok;
                }

                return rc;
            }
            catch (Exception ex)
            {
                Logging.Default.Error(ex.ToString());
                return new FsoCheckResult(InstallationStatus.ErrorMessage);
            }
        }

        public void CheckForNextRelease(Release.ReleaseCheckCompletedEventHandler releaseCheckCompleted)
        {
            // Only a setting of exactly 2 allows the next-release check; any other value reports
            // Error synchronously through the callback.
            if (Functions.GetZenneliaCuSettingsInt("InternetCheckStatus", 0) != 2)
            {
                releaseCheckCompleted.Invoke(this,
                    new ReleaseCheckCompletedEventargs(ReleaseCheckStatus.Error,
                        Properties.Resources.InternetCheckNextReleaseSuspended
                    )
                );
                return;
            }

            Task.Factory.StartNew(() =>
            {
                var nextRelease = Release.GetNextReleaseNameFromDownload();
                // An empty or null next release name from the download means no release
                // information, so Error is reported and Release.UpdateAvailable is not called.
                if (string.IsNullOrEmpty(nextRelease))
                {
                    releaseCheckCompleted?.Invoke(this,
                        new ReleaseCheckCompletedEventargs(ReleaseCheckStatus.Error,
                            Properties.Resources.ReleaseInformationNotFound
                        )
                    );
                    return;
                }

                Release.UpdateAvailable(nextRelease, releaseCheckCompleted);
            });
        }

        public void InstallNextRelease(System.Windows.Forms.IWin32Window owner)
        {
            using (var dialog = new NextRelease())
            {
                // The installation starts only when the dialog returns OK, and always without
                // waiting, using the release and options chosen in the dialog.
                if (dialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                {
                    StartNextInstallation(false, dialog.NextReleaseName, dialog.DownloadHelpFiles,
                        dialog.InstallDcFoundation,
                        dialog.InstallDcSoil
                    );
                }
            }
        }

        /// <summary>
        /// Clears the stored check status, then resolves the release name from the download when
        /// none is given. With wait set, the InstallationMonitor is shown modally and the call
        /// blocks until it closes; otherwise Show returns at once.
        /// </summary>
        public void StartNextInstallation(bool wait, string nextRelease, bool downloadhelpfiles,
            bool installDcFoundation, bool installDcSoil)
        {
            Functions.ClearCheckStatus();
            if (string.IsNullOrEmpty(nextRelease))
            {
                nextRelease = Release.GetNextReleaseNameFromDownload();
            }

            var installationFolder =
                Path.Combine(GetInstallationFolder(nextRelease));

            var monitor = new InstallationMonitor
            {
                ReleaseName = nextRelease,
                ReleaseFolder = installationFolder,
                Autoexec = true,
                DownloadHelpFiles = downloadhelpfiles,
                InstallDcFoundation = installDcFoundation,
                InstallDcSoil = installDcSoil,
                ReleaseInstallationCompleted = ReleaseInstallationCompleted
            };

            if (wait)
            {
                monitor.ShowDialog();
            }
            else
            {
                monitor.Show();
            }
        }

        public void CheckPatches()
        {
            // Checks patches on a task for the release name cached at construction.
            Task.Factory.StartNew(() => { Patches.PatchAvailable(_releaseName); });
        }

        /// <summary>
        /// Finds the notifier window by its title and sends it WM_COPYDATA carrying only the close
        /// message id in dwData, with no data payload. SendMessage returns only after the window
        /// has handled the message, so the unmanaged buffer can be freed right after it.
        /// </summary>
        public static void SendUpdateNotifierCloseMessage()
        {
            var updateNotifier = FindWindow(null, "ZenneliaUpdateNotifier");
            if (updateNotifier != IntPtr.Zero)
            {
                var cds = new COPYDATASTRUCT();
                cds.dwData = new IntPtr(Constants.UpdateCheckerCloseMessageId);
                cds.cbData = 0;
                cds.lpData = IntPtr.Zero;
                var ptrCds = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                    System.Runtime.InteropServices.Marshal.SizeOf(cds)
                );
                System.Runtime.InteropServices.Marshal.StructureToPtr(cds, ptrCds, false);
                SendMessage(updateNotifier, WM_COPYDATA, IntPtr.Zero, ptrCds);
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptrCds);
            }
        }

        /// <summary>
        /// Removes any installed copy first, then runs msiexec elevated and quietly on the cached
        /// package. The foundation action selects the foundation package, and any other action
        /// selects the soil package. A German system UI adds transform 1031; otherwise a French
        /// admin UI adds 1036; otherwise no transform is used. Returns true only when msiexec exits
        /// with code 0, and the exit code is logged in every case.
        /// </summary>
        public static bool InstallDC(ActionType type)
        {
            UninstallDC(type);

            string transform = "";
            if (IsGermanSystemUI())
            {
                transform = " TRANSFORMS=:1031";
            } else if (IsFrenchAdminUI())
            {
                transform = " TRANSFORMS=:1036";
            }

            var p = new Process();
            var location =
                Path.Combine(GetZenneliaCachePath(), type == ActionType.InstallDcFoundation ? "DC-Grundbaustatik.msi" : "DC-Bodenmechanik.msi");
            p.StartInfo.Verb = "runas";
            p.StartInfo.FileName = "msiexec.exe";
            p.StartInfo.Arguments = "/qn /i \"" + location + "\" CREATE_DESKTOP_ICONS=0" + transform;
            p.Start();
            p.WaitForExit();
            Logging.Default.Info(type + " Exitcode: " + p.ExitCode);
            return p.ExitCode == 0;
        }

        private static void UninstallDC(ActionType type)
        {
            // The foundation action maps to the foundation product's names; when no matching
            // uninstall entry has a version, nothing is removed.
            if (!IsDcInstalled(type == ActionType.InstallDcFoundation, out _, out string productCode))
            {
                return; // no version = uninstalled
            }

            var p = new Process();
            p.StartInfo.Verb = "runas";
            p.StartInfo.FileName = "msiexec.exe";
            p.StartInfo.Arguments = "/qn /x \"" + productCode + "\"";
            p.Start();
            // Waiting here makes removal finish before InstallDC starts the new package; the
            // uninstall exit code is not checked.
            p.WaitForExit();
        }
    }
}
