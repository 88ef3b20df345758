/*
 * Starts the desktop launcher and routes it into one of several paths. One-shot command-line
 * actions and a second launch, which hands its first argument to the running window, both end the
 * process early. Otherwise it runs settings, license, folder and registry checks, may run a patch
 * executable, and reads switches that open a configuration start form. Without such a switch it
 * checks the license and release, starts database checks, and shows the start form or launches the
 * main program directly. Static fields share state between startup, the asynchronous update-check
 * callbacks and the integrity check, which polls the patch result.
 */
using SelroVo;
using SelroVo.Admin;
using SelroVo.Database;
using SelroVo.Dialogs;
using SelroVo.Enums;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Integrity;
using SelroVo.Net;
using SelroVo.Registry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Directories = SelroVo.IO.Directories;
using Functions = SelroVo.Registry.Functions;
using XmlFunctions = SelroVo.Database.XmlFunctions;
using Settings = SelroVo.Settings;
using RegistrySettings = SelroVo.Registry.Settings;

namespace SelvoTor
{
    static class FsoApp
    {
        #region Import
        /// <summary>
        /// Win32 imports used only by SecondInstance to find the running instance's window by its
        /// title and bring it to the front.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Win32 show command passed to ShowWindow to display the window found for the running
        /// instance.
        /// </summary>
        private const uint SW_SHOW = 5;
        [DllImport("user32.dll")]
        static extern int ShowWindow(IntPtr hWnd, uint message);

        #endregion

        /// <summary>
        /// True when the main program is launched directly instead of showing the start form. Main
        /// forces it off unless the release passes CheckReleaseForNewStartOption, and ShowDialog
        /// forces it off when the runtime license has expired. While true, update results are not
        /// forwarded to the start form.
        /// </summary>
        private static bool _startFccUserSetting;
        /// <summary>
        /// Start form shown by ShowDialog. UpdateCheckCompleted needs it to be non-null before
        /// forwarding check results.
        /// </summary>
        private static StartForm _startForm;
        /// <summary>
        /// Set only by the /checkonly switch. It lets CheckForUpdates run even when update
        /// notifications are not disabled.
        /// </summary>
        private static bool _checkRequired;
        /// <summary>
        /// Set by /fcc and the /update* switches. It makes Main skip its own update check and is
        /// handed to the configuration start form.
        /// </summary>
        private static bool _updatesAlreadyChecked;
        /// <summary>
        /// Held in a static field so the first instance keeps owning the named mutex for the life
        /// of the process.
        /// </summary>
        private static Mutex _instanceMutex;
        /// <summary>
        /// Reset to false when a check starts and set by PatchCheckComplete. CheckIntegrityAsync
        /// polls it from a worker thread.
        /// </summary>
        private static bool _patchesInstalled;

        /// <summary>
        ///     Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Element 0 is the executable path, so both argument scanners also see it. It matches
            // none of their switches.
            var arguments = Environment.GetCommandLineArgs();
            // One-shot actions run before the mutex is taken, so they work while another instance
            // is open and never claim single-instance ownership.
            if (ActionAndClose(arguments) || SecondInstance())
                return;

            // application contexts
            Application.EnableVisualStyles();
            // Must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            //languge settings
            Localization.SetUILanguage();

            // delete setting from former version
            ClearOldSettings();

            // check necessary settings and registry entries

            Settings.Check();

            // Check license
            LicenseFunctions.CheckZenneliaLicense();
            // User settings are checked only after the license check above.
            Settings.CheckUserSettings();
            // donwload server list from the license server
            DownloadFunctions.DownloadLicenseServerList();
            // Create application folder in LocalApplicationData 
            Directories.CreateLocalApplicationFolder();
            //delete old entries / retranslate into new entries
            SetDefaultProgram();

            // alternate server set?
            AlternateServer.CheckRequired();

            // Download setting
            DownloadFunctions.CheckLocalDownloadSettings();
            // start (zennelia) releases available
            var releaseFolder = Directories.GetInstalledReleaseFolder();
            // Despite its name, this is true only when the release's FCC.exe is newer than the
            // fixed version in CheckReleaseForNewStartOption. Example: version 4.2018.2.0 gives
            // false, which later turns off the direct-start setting.
            var updatePerformed = false;
            if(Directory.Exists(releaseFolder))
            {
                // The web license update runs on a background task and is not awaited.
                // LicenseCheckcompleted runs when it reports back.
                SelroVo.Logging.Default.Info("UpdateSystemLicenseFromWeb");
                var t = new TaskFactory().StartNew(() => LicenseFunctions.UpdateSystemLicenseFromWeb(LicenseCheckcompleted));

                // Blocks the UI thread until the patch executable exits.
                RunZenneliaPatchProgram(); 

                updatePerformed = CheckReleaseForNewStartOption(releaseFolder);
            }

            // Reset before the switches are read and any form is shown.
            Commands.IsAdmin = false;

            // Default options for the configuration form. Later switches overwrite them.
            var startOption = "service";
            var startConfig = false;
            // Stored integer setting. Only the value 1 enables direct start.
            _startFccUserSetting = Functions.GetZenneliaCuSettingsInt("StartFccDirectly", 0) == 1;

            // start fiso only if update was performed due to forced update
            if (!updatePerformed)
                _startFccUserSetting = false;

            // Returns true only for /checkonly. The start option and startConfig come back through
            // the ref parameters.
            var quitAppById = PerformArgumentsAndClose(arguments, ref startOption, ref startConfig);

            // Runs updates early only for a direct start or /checkonly, unless a switch has
            // already marked updates as checked.
            if(!_updatesAlreadyChecked)
            {
                // check for updates if direct start of FiSo
                if (_startFccUserSetting || _checkRequired)
                    CheckForUpdates();
            }

            // command line executions only
            if (quitAppById)
            {
                // /checkonly ends here after its update check, without showing any form.
                Common.CloseFsoAfterAllChecksDone(false);
                return;
            }
            
            // Check removable disk and display a hint
            ShowRemovableDiskStatus(releaseFolder);
            // start form
            if(!Directory.Exists(releaseFolder))
                // disable start options 
                //  do not workt with empty installation
                startConfig = false;
            
            // Folders are created before either form can open.
            CreateUserFolders();
            // Any configuration switch ends Main once its form closes, even if showing the form
            // threw.
            if (ShowFsoStartForm(startConfig, startOption))
                return;

            // the demo licence is written when none is installed
            if(!LicenseInstalled())
                return;

            // if release not exists
            if(!EnsureReleaseInstalled(releaseFolder))
                return;

            // The update-checker executable is started only on the normal path, not when a
            // configuration switch was given.
            if(!startConfig)
                StartUpdateNotifier();

            // Check Databases
            CheckDatabases();

            // check must at least be here due to possibly modifying the Zennelia registry keys
            RuntimeComponents.CheckForRequiredComponentUpdates(Release.GetInstalledReleaseName(), Directories.GetInstalledReleaseFolder());

            // Last step: either starts the main program directly or shows the start form modally.
            ShowDialog();
        }

        /// <summary>
        /// Starts the update-checker executable that sits beside the entry assembly and does not
        /// wait for it. Nothing happens when notifications are disabled, the internet setting is
        /// Offline, or the file is missing.
        /// </summary>
        private static void StartUpdateNotifier()
        {
            if (RegistrySettings.UpdateNotificationsDisabled() || RegistrySettings.GetInternetCheckStatus() == (int) InternetStatus.Offline)
                return;

            // The location can be null, for example when there is no managed entry assembly.
            var assemblyPath = Assembly.GetEntryAssembly()?.Location;
            if (assemblyPath == null)
                return;

            var assemblyFolder = Path.GetDirectoryName(assemblyPath);
            if (string.IsNullOrEmpty(assemblyFolder))
                return;

            var zennelia = Path.Combine(assemblyFolder, "Zennelia.UpdateChecker.exe");
            if (File.Exists(zennelia))
                Process.Start(zennelia);
        }

        /// <summary>
        /// Chooses between launching the main program directly and showing the start form. Holding
        /// Shift at this point forces the form even when direct start is enabled.
        /// </summary>
        private static void ShowDialog()
        {
            // No direct start allowed for runtimelcience
            if (LicenseFunctions.RunTimeLicenseExpired)
                _startFccUserSetting = false;

            // The form is created in both branches so that CheckIntegrity can use it as an owner
            // or show it later.
            _startForm = new StartForm();
            // When the form asks for an update check, the check runs and is followed by an
            // asynchronous integrity check. That integrity check runs only when the form is not in
            // direct-start mode.
            _startForm.UpdateCheckRequested += (sender, args) =>
            {
                CheckForUpdates();

                if (!_startFccUserSetting)
                    CheckIntegrity(_startForm, false, true);
            };

            if (_startFccUserSetting && !Control.ModifierKeys.HasFlag(Keys.Shift))
            {
                // The result of starting the main program tells CheckIntegrity whether to close
                // the launcher after a successful check.
                var success = Common.StartFCC();
                CheckIntegrity(_startForm, success, false);
            }
            else
                _startForm.ShowDialog();
        }

        /// <summary>
        /// Wraps the common upgrade routine for older local database files.
        /// </summary>
        private static void UpgradeSQLCe35Databases()
        {
            CommonFunctions.UpgradeCE();
        }
        
        /// <summary>
        /// Returns true only when a release folder exists after this runs. It gives up with a
        /// message when no installation path is recorded. If the folder is missing, the user can
        /// pick a release to install, and the folder is then re-read from the registry.
        /// </summary>
        private static bool EnsureReleaseInstalled(string releaseFolder)
        {
            if (string.IsNullOrEmpty(Directories.GetInstallationPath()))
            {
                MessageBox.Show(SelroVo.Properties.Resources.InstallationPathMissingReinstallFSO);
                return false;
            }

            if (!Directory.Exists(releaseFolder))
            {
                var nr = new NextRelease();
                if (nr.ShowDialog() == DialogResult.OK)
                {
                    var f = new UpdateFunctions();
                    f.StartNextInstallation(true, nr.NextReleaseName, nr.DownloadHelpFiles, nr.InstallDcFoundation,
                        nr.InstallDcSoil);
                    // The installation may change which release is current, so the folder passed
                    // in is replaced.
                    releaseFolder = GetReleaseFromRegistry();
                    // Runs the update checks again for the newly installed release.
                    CheckForUpdates();
                }
            }
            return Directory.Exists(releaseFolder);
        }

        /// <summary>
        /// Returns false only when the customer id is 13185 or 0, the demo-message setting is
        /// non-zero, and the user cancels the demo dialog. Every other case continues.
        /// </summary>
        private static bool LicenseInstalled()
        {
            var lic = new ZenneliaLicence(true);
            
            // if no (default) zennelia demolicense present show infoboxtext
            var n = lic.CustomerId;
            if(n == 13185 || n == 0)
            {
                if(Functions.GetZenneliaCuSettingsInt(SelroVo.Constants.RegItemLicenceShowDemoMessage) != 0)
                {
                
                    var d = new DemoLicenceInfo();
                    if (d.ShowDialog() == DialogResult.Cancel)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the user, temp and layout folders when they are missing.
        /// </summary>
        private static void CreateUserFolders()
        {
            var folderZenneliaRootLocalMachine = Settings.GetZenneliaRootPathLm();
            // User folders are created only when a machine-wide Zennelia root path is configured.
            if (string.IsNullOrEmpty(folderZenneliaRootLocalMachine)) return;

            CheckZenneliaFolder("user");
            CheckZenneliaFolder("temp");
            CheckZenneliaFolder("layout");
        }

        /// <summary>
        /// Shows the configuration start form only when a switch set startConfig. It returns true
        /// in that case, even if the form throws, so Main stops after the form instead of
        /// continuing to the normal path.
        /// </summary>
        private static bool ShowFsoStartForm(bool startConfig, string startOption)
        {
            if (!startConfig) return false;

            try
            {
                var start = new StartForm
                {
                    UpdatesAlreadyChecked = _updatesAlreadyChecked
                };
                // For "programs" the form keeps its own default page.
                if (startOption != "programs")
                    start.StartOption = startOption;
                start.ShowDialog();
                return true;
            }
            catch
            {
                return true;
            }
        }
        
        /// <summary>
        /// Scans every argument in order, ignoring case, and unknown values fall through. When
        /// several switches are given, the last one sets startOption. Example: "/license /settings"
        /// opens the settings page. The /update* switches pass their own text, slash included, as
        /// the option.
        /// </summary>
        private static bool PerformArgumentsAndClose(string[] args, ref string startOption, ref bool startConfig)
        {
            var quitAppById = false;

            foreach (var t in args)
            {
                switch(t.ToLowerInvariant())
                {
                    case "/checkonly":
                        quitAppById = true;
                        _checkRequired = true;
                        break;
                    case "/database":
                        startOption = "database";
                        startOption = "database";
                        startConfig = true;
                        break;
                    case "/license":
                        startOption = "license";
                        startConfig = true;
                        break;
                    case "/release":
                        startOption = "release";
                        startConfig = true;
                        break;
                    case "/settings":
                        startOption = "settings";
                        startConfig = true;
                        break;
                    case "/service":
                    case "/management":
                        startOption = "service";
                        startConfig = true;
                        break;
                    case "/component":
                        startOption = "component";
                        startConfig = true;
                        break;
                    case "/fcc":
                        startConfig = true;
                        startOption = "programs";
                        _updatesAlreadyChecked = true;
                        break;
                    case "/updaterelease":
                        startConfig = true;
                        startOption = "/updaterelease";
                        _updatesAlreadyChecked = true;
                        break;
                    case "/updatepatch":
                        startConfig = true;
                        startOption = "/updatepatch";
                        _updatesAlreadyChecked = true;
                        break;
                    case "/updatefso":
                        startConfig = true;
                        startOption = "/updatefso";
                        _updatesAlreadyChecked = true;
                        break;
                    case "/s":
                    case "/d":
                    case "/dialog":
                        startOption = "service";
                        startConfig = true;
                        break;
                }
            }

            return quitAppById;
        }

        /// <summary>
        /// Turns a stored default program into the direct-start flag, then clears the default
        /// program so this runs only once.
        /// </summary>
        private static void SetDefaultProgram()
        {
            if (string.IsNullOrEmpty(Functions.GetZenneliaCuSettings("DefaultProgram"))) return;

            Functions.SetZenneliaCuSettings("StartFccDirectly", 1);
            Functions.SetZenneliaCuSettings("DefaultProgram", string.Empty);
        }

        /// <summary>
        /// Returns true when another instance already holds the named mutex. The running window,
        /// found by the header title, is brought to the front and sent the first command-line
        /// argument via WM_COPYDATA, which it can act on. Any exception returns true only for a
        /// second instance, so the first launch still continues.
        /// </summary>
        private static bool SecondInstance()
        {
            bool createdNew;
            _instanceMutex = new Mutex(true, "SelvoTor", out createdNew);

            try
            {
                if (!createdNew)
                {
                    var w = FindWindow(null, Common.GetHeaderTitle());
                    // Short pause before the found window is activated and sent data.
                    Thread.Sleep(500);

                    if (w != IntPtr.Zero)
                    {
                        SetForegroundWindow(w);
                        ShowWindow(w, SW_SHOW);

                        var args = Environment.GetCommandLineArgs();
                        var command = "";

                        if (args.Length > 1)
                            command = args[1];

                        var myCDS = new NativeMethods.COPYDATASTRUCT {dwData = new IntPtr(1337)};

                        // The byte count includes the terminating zero added by the ANSI
                        // conversion. Example: "/license" is 8 characters, so 9 bytes.
                        myCDS.cbData = command.Length + 1;
                        myCDS.lpData = Marshal.StringToHGlobalAnsi(command);

                        var myCDSPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(myCDS));

                        Marshal.StructureToPtr(myCDS, myCDSPtr, false);
                        // SendMessage is synchronous, so the data stays valid while the receiving
                        // window reads it.
                        NativeMethods.SendMessage(w, NativeMethods.WM_COPYDATA, new IntPtr(0), myCDSPtr);
                    }
                    // A second instance releases its handle before returning true.
                    _instanceMutex.Dispose();
                    return true;
                }
            }
            catch
            {
                return !createdNew;
            }

            return false;
        }

        /// <summary>
        /// Starts the asynchronous update checks and marks each one as running in the management
        /// settings. It returns unless update notifications are disabled or /checkonly was given.
        /// The patch check runs whenever the internet setting is not Offline. The release and
        /// service checks run only when the setting is CriticalOnly.
        /// </summary>
        private static void CheckForUpdates()
        {
            if (!RegistrySettings.UpdateNotificationsDisabled() && !_checkRequired)
                return;

            //Variables that need to be resetted
            Functions.ClearCheckStatus();
            // Cleared so CheckIntegrityAsync waits for this run's result instead of a previous
            // one.
            _patchesInstalled = false;

            var internetCheckStatus = RegistrySettings.GetInternetCheckStatus();

            if (internetCheckStatus != (int) InternetStatus.Offline)
            {
                var f = new UpdateFunctions();
                Functions.SetZenneliaCuManagement("PatchStatus", (int) CheckStatus.Runnung);
                // The handler unsubscribes itself, so repeated checks do not stack handlers.
                Patches.OnPatchCompleted += PatchCheckComplete;
                f.CheckPatches();

                // show only critical releases and FSO
                if (internetCheckStatus != (int) InternetStatus.CriticalOnly)
                    return;
                // Release
                MyGlobals.ReleaseCheckRunning = true;
                Functions.SetZenneliaCuManagement("ReleaseStatus", (int) CheckStatus.Runnung);
                f.CheckForNextRelease(ReleaseCheckCompleted);

                // Services

                MyGlobals.FSNCheckRunning = true;
                Functions.SetZenneliaCuManagement("FSOStatus", (int) CheckStatus.Runnung);
                f.OnFsoCheckCompleted += FSNCheckCompleted;
                f.CheckFsnAsync(false);
            }
        }

        /// <summary>
        /// Stores the foundation and soil installation statuses and forwards a DC result to the
        /// start form.
        /// </summary>
        private static void InstallationCheckerOnOnDcUpdateCheckCompleted(object sender, DCCheckCompletedEventArgs e)
        {
            Functions.SetZenneliaCuManagement("DCFoundationStatus", (int) e.FoundationInstallationStatus);
            Functions.SetZenneliaCuManagement("DCSoilStatus", (int) e.SoilInstallationStatus);
            UpdateCheckCompleted(StartForm.UpdateCheckType.DC);
        }

        /// <summary>
        /// Records the patch result. Only Okay sets _patchesInstalled, which releases the wait in
        /// CheckIntegrityAsync. Any other result stores its message as pending.
        /// </summary>
        private static void PatchCheckComplete(object sender, PatchCompletedEventArgs e)
        {
            MyGlobals.PatchCheckRunning = false;
            Patches.OnPatchCompleted -= PatchCheckComplete;
            _patchesInstalled = e.PatchStatus == PatchCheckResult.Okay;

            var message = string.Empty;
            if (e.PatchStatus != PatchCheckResult.Okay)
                message = e.Message;

            // An empty message clears the pending text after a successful check.
            Functions.SetZenneliaCuManagement("PatchPending", message);
            Functions.SetZenneliaCuManagement("PatchStatus", e.PatchStatusValue);
            SetFSORequired(message);
            UpdateCheckCompleted(StartForm.UpdateCheckType.Patch);
        }

        /// <summary>
        /// Records the release check result. The pending message is stored only when the status is
        /// not Ok.
        /// </summary>
        private static void ReleaseCheckCompleted(object sender, ReleaseCheckCompletedEventargs e)
        {
            MyGlobals.ReleaseCheckRunning = false;

            var message = string.Empty;
            if (e.ReleaseStatus != ReleaseCheckStatus.Ok)
                message = e.Message;

            Functions.SetZenneliaCuManagement("ReleasePending", message);
            Functions.SetZenneliaCuManagement("ReleaseStatus", (int) e.ReleaseStatus);
            SetFSORequired(message);
            UpdateCheckCompleted(StartForm.UpdateCheckType.Release);
        }

        /// <summary>
        /// Records the service check result the same way, converting the status to an integer for
        /// storage.
        /// </summary>
        private static void FSNCheckCompleted(object sender, FsoCheckCompletedEventArgs e)
        {
            MyGlobals.FSNCheckRunning = false;

            var message = string.Empty;
            if (e.FSNStatus != InstallationStatus.Ok)
                message = e.Message;

            Functions.SetZenneliaCuManagement("FSOPending", message);
            Functions.SetZenneliaCuManagement("FSOStatus", Convert.ToInt32(e.FSNStatus));
            SetFSORequired(message);
            UpdateCheckCompleted(StartForm.UpdateCheckType.Fso);
        }

        /// <summary>
        /// Callbacks may arrive before the form exists or while the main program is launched
        /// directly. In both cases the result is dropped.
        /// </summary>
        private static void UpdateCheckCompleted(StartForm.UpdateCheckType type)
        {
            if (_startForm == null || _startFccUserSetting) return;
            _startForm.UpdateCheckCompleted(type);
        }

        /// <summary>
        /// When no system license is found on the web, tries the local license server first and the
        /// removable stick only if that fails. The running flag is cleared in every case.
        /// </summary>
        private static void LicenseCheckcompleted(object sender, LicenseCheckCompletedEventargs e)
        {
            if (e.LicenseStatus == LicenceStatus.SystemLicenseNotFound)
            {
                if (!LicenseFunctions.InstallFromLocalLicenceServer())
                    LicenseFunctions.CheckStickForLicense();
            }
            MyGlobals.LicenseCheckRunning = false;
        }
        /// <summary>
        /// Writes only non-empty messages, so a later successful check never clears a requirement
        /// set by an earlier failing one.
        /// </summary>
        private static void SetFSORequired(string mess)
        {
            if (string.IsNullOrEmpty(mess))
                return;

            Functions.SetZenneliaCuManagement("FSORequired", mess);
        }

        /// <summary>
        /// Runs the database list and version checks and applies access rights on a background
        /// task. Main does not wait for it.
        /// </summary>
        private static void CheckDatabases()
        {
            var task = new TaskFactory().StartNew(() =>
                {
                    // first check for downloaded databases from other releases which could be installed with this release
                    XmlFunctions.CheckDatabaseList();

                    // check databaseversions and download if necessary
                    XmlFunctions.CheckDatabaseVersionsWithDownload();
                    
                    // Access rights are applied only after any database download has finished.
                    AccessRights.ApplyToAllFoldersAndFiles(Settings.GetZenneliaRootPathLm());
                }
                ).ContinueWith((t2) => { DbCheckFinished(); });

            // Cleared by DbCheckFinished in the continuation, which runs whether the task
            // succeeded or faulted.
            MyGlobals.TaskDbCheckRunning = true;
        }

        private static void DbCheckFinished()
        {
            MyGlobals.TaskDbCheckRunning = false;
        }

        /// <summary>
        /// Checks the active release's files and shows the result. It runs only when update
        /// notifications are disabled. When the main program was started directly, the launcher
        /// closes if the files are valid, or when the check is skipped by developer, internal or
        /// setting flags. If the files are invalid, the start form is shown so the result window
        /// has an owner.
        /// </summary>
        private static void CheckIntegrity(StartForm manager, bool fccStarted, bool async = false)
        {
            if (!RegistrySettings.UpdateNotificationsDisabled())
                return;

            // If in develope- or internal mode disable integrity check if no updates are running
            if (RegistrySettings.GetDeveloperStatus() || RegistrySettings.GetInternalStatus() ||
                Convert.ToInt32(Functions.GetZenneliaCuSettings("DisableIntegrityCheckOnStart")) == 1)
            {
                if (fccStarted)
                    Common.CloseFsoAfterAllChecksDone(false);

                return;
            }

            var progressResultWindow = new ProgressResultWindow();

            var checker = new Checker(Release.GetInstalledReleaseName(), false, true);

            if (async)
            {
                CheckIntegrityAsync(manager, fccStarted, checker, progressResultWindow);
                return;
            }

            // If the check cannot run, the method returns without closing the launcher.
            if (!checker.TryCheckValidityForActiveRelease(out var result))
                return;

            if (result.ValidityResult == ValidityResult.Invalid)
            {
                var message = checker.GetInvalidIntegrityCheckMessage(result.InvalidityResults);

                progressResultWindow.SetMessage(message, true);
                                    
                if (fccStarted)
                {
                    // The handler removes itself, so the result window opens only on the form's
                    // first activation.
                    EventHandler onActivated = null;
                    onActivated = (sender, args) =>
                    {
                        manager.Activated -= onActivated;
                        progressResultWindow.ShowDialog(manager);
                    };
                    manager.Activated += onActivated;

                    // The form is shown modally here because it was not shown in the direct-start
                    // branch.
                    manager.ShowDialog();
                }
                else
                    progressResultWindow.ShowDialog(manager);
            }
            else
            {
                if (fccStarted)
                    Common.CloseFsoAfterAllChecksDone(false);
            }
        }

        /// <summary>
        /// Runs the integrity check on a worker thread and shows the result from the continuation.
        /// Key is false only when the check found invalid files. A skipped or cancelled check
        /// counts as valid. The continuation uses the synchronization context captured at the call,
        /// so it runs on the thread that called this method.
        /// </summary>
        private static void CheckIntegrityAsync(StartForm manager, bool fccStarted, Checker checker, ProgressResultWindow progressResultWindow)
        {

            new TaskFactory().StartNew(() =>
                {
                    // wait for patch check to complete if current running
                    if (MyGlobals.PatchCheckRunning)
                    {
                        // wait three minutes by checking if the task is done every three seconds
                        for (var i = 0; i < 60; i++)
                        {
                            if (_patchesInstalled)
                                break;

                            Thread.Sleep(3000);
                        }

                        // if the task has not completed by the waiting time
                        // the integrity check will be canceled
                        if (!_patchesInstalled)
                            return new KeyValuePair<bool, string>(true, "");
                    }
                    // if no patch check has occurred (because of missing internet connection or
                    // if the patch check did not start for another reason)
                    // the integrity check will be canceled
                    else if (!_patchesInstalled && RegistrySettings.GetInternetCheckStatus() != (int) InternetStatus.Offline)
                    {
                        return new KeyValuePair<bool, string>(true, "");
                    }

                    // start integrity check
                    var valid = true;
                    var message = string.Empty;

                    if (checker.TryCheckValidityForActiveRelease(out var result) 
                         && result.ValidityResult == ValidityResult.Invalid)
                    {
                        valid = false;
                        message = checker.GetInvalidIntegrityCheckMessage(result.InvalidityResults);
                    }

                    return new KeyValuePair<bool, string>(valid, message);
                }
            ).ContinueWith(x =>
            {
                if (!x.Result.Key)
                {
                    progressResultWindow.SetMessage(x.Result.Value, true);

                    if (fccStarted)
                    {
                        manager.Activated += (sender, args) =>
                        {
                            // TopMost brings the form forward when shown and is dropped once it is
                            // activated.
                            manager.TopMost = false;
                            progressResultWindow.ShowDialog(manager);
                        };

                        manager.TopMost = true;
                        manager.Invoke(new MethodInvoker(() => manager.ShowDialog()));
                    }
                    else
                        manager.Invoke(new MethodInvoker(() => progressResultWindow.ShowDialog(manager)));
                }
                else
                {
                    if (fccStarted)
                        Common.CloseFsoAfterAllChecksDone(false);
                }
            },TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Runs the first recognized one-shot switch and returns true so Main exits. Returns false
        /// when no switch matches. The demo-download switches read the following argument as their
        /// parameter. If it is missing, they still return true and do nothing.
        /// </summary>
        private static bool ActionAndClose(IReadOnlyList<string> args)
        {
            for (var i = 0; i < args.Count; i++)
            {
                switch (args[i].ToLowerInvariant())
                {
                    case "/uninstall":
                        Release.UninstallZennelia(false, false);
                        return true;
                    case "/uninstallprograms":
                        Commands.Execute(null,null, "-uninstallprograms");
                        return true;
                    case "/uninstallfrilo":
                        Commands.Execute(null,null, "-uninstallfrilo");
                        return true;
                    case "/uninstallwithdata":
                        return true;
                    case "/teamviewer":
                        Common.StartTeamViewerWithDialog();
                        return true;
                    case "/downloaddemoprojects":
                        // inexact parameter - download demo projects as files  (global.svnz) 
                        if (args.Count <= i + 1) return true;
                        DownloadFunctions.DownloadDemoProjects(args[i + 1]);
                        return true;
                    case "/downloaddemoprojectsfolders":
                        // exact parameter - download demo projects as folders
                        if (args.Count <= i + 1) return true;
                        DownloadFunctions.DownloadDemoProjects(args[i + 1], null,true);
                        return true;
                    case "/showpatches":
                        Patches.ShowAvailable(null, Release.GetInstalledReleaseName());
                        return true;
                    case "/installedocfrilopdf":
                        // The installer's return value becomes the process exit code for the
                        // calling script.
                        Environment.ExitCode = Common.InstallEdocWithZenneliaPDF();
                        return true;
                    case "/installfrilopdf":
                        Environment.ExitCode = Common.InstallFRILOPDFOnly();
                        return true;
                    case "/showreleaseinfo":
                        Release.ShowReleaseInfo(null, Release.GetInstalledReleaseName());
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes three retired values from the current-user settings key.
        /// </summary>
        private static void ClearOldSettings()
        {
            // Variable which is not in use any longer
            var s = "FSNStartForUpdate";
            Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", s);

            // variable which is not used in code elsewhere
            s = "FSNUpdatePending";
            Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", s);

            // value not used in code elsewhere
            s = "PatchesInvalid";
            Functions.DeleteEntryCU("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", s);

        }
        /// <summary>
        /// When the installed release exists and a removable disk is reported, shows a hint naming
        /// the disk. It then stores the disk as the temporary install source.
        /// </summary>
        private static void ShowRemovableDiskStatus(string releaseFolder)
        {
            if (!Directory.Exists(releaseFolder))
                return;

            // Check removable disk and display a hint
            var removableDisk = Common.GetRemovableDisk();
            if (string.IsNullOrEmpty(removableDisk)) return;

            var nd = new MessageForm(
                string.Format(Properties.Resources.MovableDiskActive, removableDisk),
                Properties.Resources.MovableDiskActiveTitle, 5000);

            nd.ShowDialog();

            Functions.SetZenneliaCuManagement("TempInstallFrom", removableDisk);
        }

        /// <summary>
        /// Maps a keyword to the matching current-user folder and creates it if it is absent. This
        /// file calls it only with "user", "temp" and "layout".
        /// </summary>
        private static void CheckZenneliaFolder(string keyWord)
        {

            string pathLm;
            switch (keyWord)
            {
                default:
                    pathLm = string.Empty;
                    break;
                case "user":
                    pathLm = Settings.GetZenneliaUserPathCu();
                    break;
                case "temp":
                    pathLm = Settings.GetZenneliaTempPathCu();
                    break;
                case "layout":
                    pathLm = Settings.GetZenneliaLayoutPathCu();
                    break;
            }

            if (Directory.Exists(pathLm))
                return;

            Directories.CreateDirectory(pathLm);
        }

        /// <summary>
        /// Returns true only when FCC.exe sits directly in the release folder and its file version
        /// is above 4.2018.2.1. A missing folder, missing file or missing version gives false.
        /// </summary>
        private static bool CheckReleaseForNewStartOption(string releaseFolder)
        {
            var result = true;

            if (!Directory.Exists(releaseFolder))
                return false;

            var fccFiles = Directory.GetFiles(releaseFolder, "FCC.exe");

            if (fccFiles.Length == 0)
                return false;

            var vi = FileVersionInfo.GetVersionInfo(fccFiles[0]);
            var ver = new Version("4.2018.2.1");

            if(vi.FileVersion == null)
                return false;

            // Compares version components numerically. Example: 4.2018.10.0 is above 4.2018.2.1,
            // so the result is true.
            if (new Version(vi.FileVersion) <= ver)
                result = false;

            return result;
        }

        /// <summary>
        /// Folder of the release named by the 'current' value of the 'Globals\Directories' key in the local machine registry.
        /// </summary>
        private static string GetReleaseFromRegistry()
        {
            return Directories.GetInstalledReleaseFolder();
        }

        /// <summary>
        /// Starts ZenneliaPatch.exe and waits for exit if available in the current release.
        /// </summary>
        private static void RunZenneliaPatchProgram()
        {
            // Looks in the release folder from the registry, not in the folder Main passed around.
            var zenneliaPatchExe = Path.Combine(Directories.GetInstalledReleaseFolder(), "ZenneliaPatch.exe");
            if (!File.Exists(zenneliaPatchExe))
                return;

            var process = Process.Start(zenneliaPatchExe);
            // Process.Start can return null, in which case nothing is awaited.
            process?.WaitForExit();
        }
    }
}
