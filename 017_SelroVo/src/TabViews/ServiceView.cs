/*
 * Shows a user control of service actions, grouped into three categories, as clickable link labels
 * in a scrolling panel. Clicking a label sends its FunctionIndex to ExecuteCommand, which opens a
 * dialog, switches a sibling tab page, starts a helper program, or runs work on a background task
 * or BackgroundWorker. The long-running actions share one loading window: it is shown on the UI
 * thread and hidden from a continuation that is marshalled back with Invoke. That continuation
 * also appends timestamped lines to the message box. The category buttons clear and rebuild the
 * panel and restyle themselves, so only one category's links exist at a time.
 */
using SelroVo.Admin;
using SelroVo.Controls;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelroVo.TabViews
{
    public partial class ServiceView : UserControl, IZenneliaUserControl
    {
        /// <summary>
        /// Each link label carries one of these values, and ExecuteCommand switches on it. The
        /// values are implicitly numbered from zero in declaration order, and every named value has
        /// its own case there.
        /// </summary>
        public enum FunctionIndex
        {
            DeleteConfigurationFiles,
            ClearZenneliaCacheFolder,
            ProxySettings,
            Licenses,
            Databases,
            SearchProjects,
            SetLocalDownloadFolder,
            LicenseManager,
            ZenneliaDataOverview,
            PatchCheck,
            DefaultValuesInstallation,
            InstallSyncService,
            ShowStaticsToGoLoginData,
            ShowPatches,
            UpdateFSO,
            ReInstallPatches,
            InstallEdocWithZenneliaPDF,
            InstallFRILOPDFOnly,
            CheckIntegrity,
            InstallAndroidApp,
            SaveLayoutFolderToLocalMachine,
            InstallIPadApp,
            ShowZenneliaID,
            DatabaseAdministration,
            InstallFiles,
            BackupStick,
            StartTeamViewer,
            DownloadDemoProjects,
            ClearTempFolder,
            CreateReport,
            SetWindowsServiceCreds,
            RemoveFRILOPDF,
            AddFRILOPDFOnly,
            CheckFRILOPDFOnly,
            ViewLicensingLogs,
            DownloadHelpActiveRelease,
            WindowsDefenderExclusion
        }

        public ServiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the panel with the patch links when the control first loads. It does not call
        /// SetCategorySelected, so the buttons keep their designer styling until one is clicked.
        /// </summary>
        private void UcService_Load(object sender, EventArgs e)
        {
            SetCategoryVisible(Category.Patches);
            // AutoScroll is switched off, the horizontal bar is disabled and hidden with a zero
            // maximum, and then AutoScroll is switched back on. This is the usual WinForms
            // sequence for keeping only vertical scrolling, so long labels do not add a horizontal
            // bar.
            _panelControls.AutoScroll = false;
            _panelControls.HorizontalScroll.Enabled = false;
            _panelControls.HorizontalScroll.Visible = false;
            _panelControls.HorizontalScroll.Maximum = 0;
            _panelControls.AutoScroll = true;
        }

        #region add functions

        /// <summary>
        /// Builds the patch category: one link that shows the available patches and one that
        /// reinstalls them.
        /// </summary>
        private void AddPatchFunctions()
        {
            AddServiceControl(Resources.ShowPatchInfo, FunctionIndex.ShowPatches);
            AddServiceControl(Resources.PatchesReInstall, FunctionIndex.ReInstallPatches);
        }

        /// <summary>
        /// Builds the installation category. Labels appear in the panel in the order they are added
        /// here.
        /// </summary>
        private void AddInstallationFunctions()
        {
            AddServiceControl(Resources.LocalReleaseFolder, FunctionIndex.SetLocalDownloadFolder);
            AddServiceControl(Resources.DownloadHelpActiveRelease, FunctionIndex.DownloadHelpActiveRelease);
            AddServiceControl(Resources.DownloadDemoProjects, FunctionIndex.DownloadDemoProjects);
            AddServiceControl(Resources.InstallEdocAndZenneliaPDF, FunctionIndex.InstallEdocWithZenneliaPDF);
            AddServiceControl(Resources.InstallZenneliaPDF, FunctionIndex.InstallFRILOPDFOnly);
            AddServiceControl(Resources.RemoveZenneliaPDF, FunctionIndex.RemoveFRILOPDF);
            AddServiceControl(Resources.AddZenneliaPDF, FunctionIndex.AddFRILOPDFOnly);
            AddServiceControl(Resources.CheckZenneliaPDF, FunctionIndex.CheckFRILOPDFOnly);
            AddServiceControl(Resources.BackupStick, FunctionIndex.BackupStick);
        }

        /// <summary>
        /// Builds the maintenance category. The order of the calls is the order of the links in the
        /// panel.
        /// </summary>
        private void AddMaintenanceFunctions()
        {
            AddServiceControl(Resources.DeleteZenneliaCfgFiles, FunctionIndex.DeleteConfigurationFiles);
            AddServiceControl(Resources.WindowsDefenderExclusion, FunctionIndex.WindowsDefenderExclusion);
            AddServiceControl(Resources.DatabaseFoldersAdministration, FunctionIndex.DatabaseAdministration);
            AddServiceControl(Resources.ProxySettings, FunctionIndex.ProxySettings);
            AddServiceControl(Resources.CheckIntegrity, FunctionIndex.CheckIntegrity);
            AddServiceControl(Resources.InstallFiles, FunctionIndex.InstallFiles);
            AddServiceControl(Resources.SearchProjects, FunctionIndex.SearchProjects);
            AddServiceControl(Resources.SaveLayoutFolderToLocalMachine, FunctionIndex.SaveLayoutFolderToLocalMachine);
            AddServiceControl(Resources.ClearZenneliaCache, FunctionIndex.ClearZenneliaCacheFolder);
            AddServiceControl(Resources.CleanZenneliaTempDir, FunctionIndex.ClearTempFolder);
            AddServiceControl(Resources.CreateReport, FunctionIndex.CreateReport);
        }

        /// <summary>
        /// Creates one link label for the action and appends it to the panel. The labels accumulate
        /// until SetCategoryVisible clears the panel. The font keeps the control's family but is
        /// fixed at size 10. The Click event is used instead of LinkClicked, so a click anywhere on
        /// the label runs the action. Each lambda captures its own function value, so each label
        /// always dispatches the value it was created with.
        /// </summary>
        private void AddServiceControl(string text, FunctionIndex function)
        {
            // create label
            LinkLabel label = new()
            {
                Text = text,
                AutoSize = true,
                LinkBehavior = LinkBehavior.NeverUnderline,
                VisitedLinkColor = Constants.ZenneliaDarkBlue,
                ActiveLinkColor = Constants.ZenneliaOrange,
                LinkColor = Color.Black,
                ForeColor = Color.Black,
                Margin = new Padding(0, 0, 0, 2),
                Font = new Font(Font.FontFamily, 10)
            };
            // add link clicked eventhandler
            label.Click += (sender, args) => { ExecuteCommand(function); };
            // Pressing or hovering turns the label orange. Leaving or releasing the button turns
            // it black, so after a click the label is black even while the pointer is still over
            // it.
            label.MouseDown += (sender, args) => { label.LinkColor = Constants.ZenneliaOrange; label.ForeColor = Constants.ZenneliaOrange; };
            label.MouseEnter += (sender, args) => { label.LinkColor = Constants.ZenneliaOrange; label.ForeColor = Constants.ZenneliaOrange; };
            label.MouseLeave += (sender, args) => { label.LinkColor = Color.Black; label.ForeColor = Color.Black; };
            label.MouseUp += (sender, args) => { label.LinkColor = Color.Black; label.ForeColor = Color.Black; };
            // add to panel
            _panelControls.Controls.Add(label);
        }
        #endregion

        /// <summary>
        /// start function dependent on passed function name
        /// </summary>
        /// <param name="commandObject"></param>
        private void ExecuteCommand(FunctionIndex commandObject)
        {
            // This local is shared by the three cases that switch to another tab page of the
            // hosting TabControl.
            TabControl tabs;

            switch (commandObject)
            {
                case FunctionIndex.BackupStick:
                    BackupRelease();
                    break;
                case FunctionIndex.StartTeamViewer:
                    // Runs on a thread-pool task, so the UI stays responsive while that helper
                    // runs. Nothing waits for the task or observes its result.
                    Task.Factory.StartNew(Common.StartTeamViewerWithDialog);
                    break;
                case FunctionIndex.ProxySettings:
                    // Passes a command-line switch to Commands.Execute. The two null arguments and
                    // false are passed through unchanged.
                    Commands.Execute(null, null, "-proxy", false);
                    break;
                case FunctionIndex.DatabaseAdministration:
                    DatabaseContent dbContent = new();
                    dbContent.ShowDialog(this);
                    break;
                case FunctionIndex.ViewLicensingLogs:

                    // The log folder is built under the user's local application data folder from
                    // two fixed subfolder names.
                    string licensingLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "SelvoTor_GmbH", "Zennelia.Licensing");
                    // If the folder is missing, a message is shown and no process is started.
                    if (!Directory.Exists(licensingLogPath))
                    {
                        MessageBox.Show(Resources.NoLogsAvailable);
                        break;
                    }
                    Process.Start(licensingLogPath);
                    break;
                case FunctionIndex.DeleteConfigurationFiles:
                    ZenneliaCFGFiles dialog = new();
                    dialog.ShowDialog(this);
                    break;
                case FunctionIndex.ClearZenneliaCacheFolder:
                    // Clears the cache folder off the UI thread. The continuation runs once the
                    // task has ended and uses Invoke, because AddMessage touches a control.
                    Task.Factory.StartNew(() => Directories.ClearZenneliaCacheFolder()).ContinueWith(x => Invoke(new Action(() => AddMessage(Resources.DirectoryCleaned))));
                    break;
                case FunctionIndex.ClearTempFolder:
                    // ClearZenneliaTempFolder gets this control as an argument and returns a bool.
                    // True reports the directory as cleaned, and false reports the operation as
                    // canceled.
                    Task.Factory.StartNew(() => Directories.ClearZenneliaTempFolder(this)).ContinueWith(x => Invoke(new Action(() =>
                        AddMessage(x.Result ? Resources.DirectoryCleaned : Resources.OperationCanceled))));
                    break;
                case FunctionIndex.Databases:
                    // This assumes the control sits in a TabPage inside a TabControl, so
                    // Parent.Parent is the TabControl; any other hosting makes the cast throw. The
                    // page is looked up by its Name.
                    tabs = (TabControl)Parent.Parent;
                    tabs.SelectedTab = GetTabpageFromName(tabs, "database");
                    break;
                case FunctionIndex.Licenses:
                    tabs = (TabControl)Parent.Parent;
                    tabs.SelectedTab = GetTabpageFromName(tabs, "license");
                    break;
                case FunctionIndex.LicenseManager:
                    LicenseFunctions.StartLicenseManagement(this);
                    break;
                case FunctionIndex.SetLocalDownloadFolder:
                    LocalInstallationServer dialog2 = new();
                    dialog2.ShowDialog(this);
                    break;
                case FunctionIndex.SearchProjects:
                    SearchProjects searchProjectsDialog = new();
                    searchProjectsDialog.ShowDialog(this);
                    break;
                case FunctionIndex.ZenneliaDataOverview:
                    tabs = (TabControl)Parent.Parent;
                    tabs.SelectedTab = GetTabpageFromName(tabs, "overview");
                    break;
                case FunctionIndex.PatchCheck:
                    // Subscribes the progress and completion handlers, which write patch messages
                    // to the box, and then asks whether patches are available for the installed
                    // release. These handlers are not removed here.
                    AddMessage("Patch Check gestartet");
                    Patches.OnPatchProgress += PatchProgress;
                    Patches.OnPatchCompleted += PatchCompleted;
                    Patches.PatchAvailable(Release.GetInstalledReleaseName());
                    break;
                case FunctionIndex.DefaultValuesInstallation:
                    InstallationDefaults dialogInstallsDefault = new();
                    dialogInstallsDefault.ShowDialog(this);
                    break;
                case FunctionIndex.DownloadDemoProjects:
                    DownloadDemoProjects();
                    break;
                case FunctionIndex.DownloadHelpActiveRelease:
                    DownloadHelpFiles();
                    break;
                case FunctionIndex.InstallAndroidApp:
                    Process.Start("https://play.google.com/store/apps/details?id=eu.zennelia.statictogo&hl=de");
                    break;
                case FunctionIndex.InstallIPadApp:
                    Process.Start("https://itunes.apple.com/de/app/static-to-go/id487130077?mt=8");
                    break;
                case FunctionIndex.InstallSyncService:
                    // Runs the same Commands.Execute entry point, with a switch and an installer
                    // file name as one argument string.
                    Commands.Execute(null, null, "-syncservice ZenneliaSyncService.msi", false);
                    break;
                case FunctionIndex.ShowStaticsToGoLoginData:
                    ShowStaticsToGoLoginData();
                    break;
                case FunctionIndex.ShowPatches:
                    // Shows the patches available for the installed release, with this control as
                    // owner and false as the third argument.
                    Patches.ShowAvailable(this, Release.GetInstalledReleaseName(), false);
                    break;
                case FunctionIndex.UpdateFSO:
                    UpdateFSOWithCurrentUserVersion();
                    break;
                case FunctionIndex.ReInstallPatches:
                    ReInstallPatches();
                    break;
                case FunctionIndex.InstallEdocWithZenneliaPDF:
                    InstallEdocWithZenneliaPDF();
                    break;
                case FunctionIndex.InstallFRILOPDFOnly:
                    InstallFRILOPDFOnly();
                    break;
                case FunctionIndex.RemoveFRILOPDF:
                    RemoveFRILOPDF();
                    break;
                case FunctionIndex.AddFRILOPDFOnly:
                    AddFRILOPDFOnly();
                    break;
                case FunctionIndex.CheckFRILOPDFOnly:
                    CheckFRILOPDFOnly();
                    break;
                case FunctionIndex.ShowZenneliaID:
                    // Writes this computer's ID to the message box, prefixed by a localized label.
                    AddMessage(Resources.ZenneliaIDThisComputer + ": " + LicenseFunctions.GetZenneliaID());
                    break;
                case FunctionIndex.CheckIntegrity:
                    CheckIntegrity();
                    break;
                case FunctionIndex.SaveLayoutFolderToLocalMachine:
                    Commands.SaveLayoutToHKLM();
                    break;
                case FunctionIndex.InstallFiles:
                    InstallFiles();
                    break;
                case FunctionIndex.CreateReport:
                    CreateReport();
                    break;
                case FunctionIndex.SetWindowsServiceCreds:
                    SetWindowsServiceCreds();
                    break;
                case FunctionIndex.WindowsDefenderExclusion:
                    AddWindowsDefenderExclusion();
                    break;
                // Only reached by a value outside the named members, for example a cast integer.
                default:
                    MessageBox.Show(Resources.FunctionNotAvailable);
                    break;
            }
        }

        /// <summary>
        /// Adds a Windows Defender exclusion by running the admin program with the user path and
        /// the temp path. The loading window is shown before the process starts. The process is
        /// started and awaited on a pool thread, and the continuation hides the window on the UI
        /// thread and reports by exit code: 0 is success, and anything else is failure.
        /// </summary>
        private void AddWindowsDefenderExclusion()
        {
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.AddExclusions;
            _loadingWindow.Visible = true;
            _loadingWindow.Show();
            // Each path is wrapped in quotes, so a path containing spaces reaches the admin
            // program as a single argument.
            var arguments = $"-windowsdefenderexclusion \"{Zennelia.Environment.UserPathCU}\" \"{Zennelia.Environment.TmpPath}\"";

            // The same Process instance is used by the worker lambda and by the continuation.
            // ExitCode is read only after WaitForExit has returned on the worker.
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = arguments,
                }
            };
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() =>
                {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? ": Success" : ": Failed");
                }));
            });
        }

        /// <summary>
        /// Checks the PDF printer by running the admin program with a check switch, using the same
        /// start, wait and report-by-exit-code pattern. Show is called after the task is queued.
        /// The continuation's Invoke cannot run until this UI-thread method returns, so the window
        /// is always shown before it is hidden.
        /// </summary>
        private void CheckFRILOPDFOnly()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-checkfrilopdf",
                }
            };
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.CheckZenneliaPDF;
            _loadingWindow.Visible = true;
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() => {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? "Success" : "Failed");
                }));
            });
            _loadingWindow.Show();
        }

        /// <summary>
        /// Adds the PDF printer through the admin program with the same loading-window and
        /// exit-code pattern. Exit code 0 prints "Success", and any other code prints "Failed".
        /// </summary>
        private void AddFRILOPDFOnly()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-addfrilopdf",
                }
            };
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.AddZenneliaPDF;
            _loadingWindow.Visible = true;
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() => {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? "Success" : "Failed");
                }));
            });
            _loadingWindow.Show();
        }

        /// <summary>
        /// Removes the PDF printer through the admin program. The flow matches the other
        /// helper-process actions: loading window on, wait on a pool thread, Invoke back to hide
        /// the window and report.
        /// </summary>
        private void RemoveFRILOPDF()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-removefrilopdf",
                }
            };
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.RemoveZenneliaPDF;
            _loadingWindow.Visible = true;
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() => {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? "Success" : "Failed");
                }));
        });
            _loadingWindow.Show();
        }
        /// <summary>
        /// Downloads and installs help files for the installed release. The InstallationMonitor
        /// receives an ordered action list: clear the release cache, download and unpack the help,
        /// then copy the help files. The admin UI language decides between the German and English
        /// download and unpack actions, so the list always has four entries.
        /// </summary>
        private void DownloadHelpFiles()
        {
            List<InstallAction> actionlist = new();
            actionlist.Add(Release.GetInstallAction(ActionType.ClearReleaseCacheFolder));
            if (Localization.IsGermanAdminUI())
            {
                actionlist.Add(Release.GetInstallAction(ActionType.DownloadGermanHelpFull));
                actionlist.Add(Release.GetInstallAction(ActionType.UnpackGermanHelpFull));
            }
            else
            {
                actionlist.Add(Release.GetInstallAction(ActionType.DownloadEnglishHelpFull));
                actionlist.Add(Release.GetInstallAction(ActionType.UnpackEnglishHelpFull));
            }
            actionlist.Add(Release.GetInstallAction(ActionType.CopyHelpFiles));

            // The monitor gets the installed release name and folder, with Autoexec set, and is
            // shown modally without an owner window.
            InstallationMonitor instMonitor = new()
            {
                ReleaseName = Release.GetInstalledReleaseName(),
                ReleaseFolder = Directories.GetInstalledReleaseFolder(),
                Autoexec = true,
                Actionlist = actionlist
            };
            instMonitor.ShowDialog();
        }

        /// <summary>
        /// Starts the admin program with the service-password switch and returns without waiting. A
        /// Win32Exception from Start, which Process.Start throws when the executable cannot be
        /// launched, is swallowed, so nothing is reported in that case.
        /// </summary>
        private void SetWindowsServiceCreds()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-setservicepassword",
                }
            };
            try
            {
                process.Start();

            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// Installs the PDF printer through the admin program. The exit code picks the message: 0
        /// reports the printer as installed and checked, and any other code reports the
        /// installation as failed.
        /// </summary>
        private void InstallFRILOPDFOnly()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-frilopdf",
                }
            };
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.InstallZenneliaPDF;
            _loadingWindow.Visible = true;
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() => {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? Resources.PDFInstalledAndChecked : Resources.InstallPDFPrinterFailed);
                }));
            });
            _loadingWindow.Show();
        }
        /// <summary>
        /// Runs the admin program with the init switch under the loading window. Exit code 0 shows
        /// the message that both components were installed and checked, and any other code shows
        /// the failure message.
        /// </summary>
        private void InstallEdocWithZenneliaPDF()
        {
            Process process = new()
            {
                StartInfo =
                {
                    FileName = Commands.GetAdminProgram(),
                    Arguments = "-edocinit",
                }
            };
            _loadingWindow.Loading = true;
            _loadingWindow.LoadingText = Resources.InstallEdocAndZenneliaPDF;
            _loadingWindow.Visible = true;
            TaskFactory factory = new();
            factory.StartNew(() =>
            {
                process.Start();
                process.WaitForExit();
            }).ContinueWith(task =>
            {
                Invoke(new MethodInvoker(() => {
                    _loadingWindow.Loading = false;
                    _loadingWindow.Visible = false;
                    AddMessage(process.ExitCode == 0 ? Resources.EdocAndPDFInstalledAndChecked: Resources.InstallEdocFailed);
                }));
            });
            _loadingWindow.Show();
        }

        /// <summary>
        /// After a Yes/No confirmation, gathers diagnostic data on a BackgroundWorker and sends it
        /// as a list of attachments. Answering No returns before anything is created.
        /// </summary>
        private void CreateReport()
        {
            if (MessageBox.Show(Resources.SendReportConfirmation, 
                Resources.ZenneliaConfiguration, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }
            // The worker is a local. Its handlers keep it alive for one run, and each call to
            // CreateReport creates a fresh one.
            BackgroundWorker _backgroundWorker;
            _backgroundWorker = new BackgroundWorker();
            {
                _loadingWindow.Loading = true;
                _loadingWindow.LoadingText = "Report wird generiert und an ZENNELIA gesendet.";
                _loadingWindow.Visible = true;
                // DoWork runs on a pool thread and only builds files and text. It never touches
                // controls; the UI update is left to RunWorkerCompleted.
                _backgroundWorker.DoWork += (object sender, DoWorkEventArgs args) =>
                {
                    var reportText = new System.Text.StringBuilder();
                    // Reportdateien suchen
                    string graphicsCapsFile = Path.Combine(Zennelia.Environment.UserPathCU, "GraphicsInfo.xml");
                    // Attachments are added in this order: graphics info, protocol log, today's
                    // event-log errors, then the system info text. Files that do not exist are
                    // left out.
                    var attachments = new List<Zennelia.Webservice.Controller.AttachmentData>();
                    if (File.Exists(graphicsCapsFile))
                    {
                        // The graphics file is read fully into memory. Its name and full path
                        // travel with the bytes.
                        Zennelia.Webservice.Controller.AttachmentData d = new();
                        d.FileName = Path.GetFileName(graphicsCapsFile);
                        d.FilePath = graphicsCapsFile;
                        d.FileData = File.ReadAllBytes(graphicsCapsFile);
                        attachments.Add(d);
                    }

                    // The protocol log is looked up under the common application data folder,
                    // which is shared by all users, not the per-user path.
                    string protocolFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zennelia2010", ".logs", "protocol.log");
                    if (File.Exists(protocolFileName))
                    {
                        Zennelia.Webservice.Controller.AttachmentData d = new();
                        d.FileName = Path.GetFileName(protocolFileName);
                        d.FilePath = protocolFileName;
                        d.FileData = File.ReadAllBytes(protocolFileName);
                        attachments.Add(d);
                    }

                    var addInfo = Zennelia.Webservice.Controller.Helper.CustomerData.GetAdditionalCustomerInfo();

                    if (!string.IsNullOrEmpty(addInfo.OperatingSystem))
                    {
                        // The OS line is skipped when the name is empty. Otherwise the bit width
                        // is appended, for example a name followed by " 64Bit" when Is64Bit is
                        // true.
                        reportText.AppendLine(addInfo.OperatingSystem + " " + (addInfo.Is64Bit ? "64" : "32") + "Bit");
                    }
                    string server = Zennelia.Webservice.Controller.Helper.CustomerData.GetProvider();
                    // Provider and server name are joined with a slash into a single line.
                    server = server + "/" + Zennelia.Webservice.Controller.Helper.CustomerData.GetServerName();
                    reportText.AppendLine(server);
                    // The registry setting defaults to 1 when absent. A value of 1 reports
                    // software mode as "Nein", and any other value, such as 0, reports "Ja".
                    reportText.AppendLine("Softwaremodus: " + (Zennelia.Common.Registry.GetSettings("UseOpenGlHwA", 1) == 1 ? "Nein" : "Ja"));
                    if (!string.IsNullOrEmpty(addInfo.VideoCard))
                    {
                        reportText.AppendLine("Grafikkarte: " + addInfo.VideoCard);
                    }

                    // Antivirensoftware auslesen
                    string scope = "\\\\" + Environment.MachineName + "\\root\\SecurityCenter2";
                    // Any failure of the WMI query is swallowed, so the report is still sent, just
                    // without the antivirus line.
                    try
                    {
                        var searcher = new System.Management.ManagementObjectSearcher(scope, "SELECT * FROM AntivirusProduct");
                        var results = searcher.Get();

                        string antivirenProgramme = string.Empty;

                        // Names are joined with ", ", so two products A and B give "A, B". A null
                        // displayName appends nothing, and the line is written only if the result
                        // is not empty.
                        foreach (var result in results)
                        {
                            // Mehrere Antivirensoftware möglich
                            if (antivirenProgramme != string.Empty)
                            {
                                antivirenProgramme += ", ";
                            }
                            antivirenProgramme += result["displayName"]?.ToString();
                        }
                        if (!string.IsNullOrEmpty(antivirenProgramme))
                        {
                            reportText.AppendLine("Antivirus: " + antivirenProgramme);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Standarddrucker auslesen
                    try
                    {
                        // A new PrinterSettings instance starts out pointing at the default
                        // printer, so its PrinterName is the default printer's name.
                        string standardPrinter = new System.Drawing.Printing.PrinterSettings().PrinterName;
                        if (!string.IsNullOrEmpty(standardPrinter))
                        {
                            reportText.AppendLine("Standard Drucker: " + standardPrinter);
                        }
                    }
                    catch (Exception)
                    {
                        // auslesen nicht möglich
                    }
                    // Each of the three paths is written as is, or as the fixed "not set" text
                    // when it is null or empty.
                    reportText.AppendLine("ZENNELIA Basis-Pfad: " + (!string.IsNullOrEmpty(Zennelia.Environment.BasePath) ? Zennelia.Environment.BasePath : "nicht gesetzt"));

                    reportText.AppendLine("ZENNELIA User-Pfad: " + (!string.IsNullOrEmpty(Zennelia.Environment.UserPathCU) ? Zennelia.Environment.UserPathCU : "nicht gesetzt"));

                    reportText.AppendLine("ZENNELIA TMP-Pfad: " + (!string.IsNullOrEmpty(Zennelia.Environment.TmpPath) ? Zennelia.Environment.TmpPath : "nicht gesetzt"));

                    reportText.AppendLine("CurrentUICulture: " + System.Threading.Thread.CurrentThread.CurrentUICulture.DisplayName);

                    // The event-log attachment is built only when a temp path is set and exists,
                    // because the log text is written to a file there.
                    if (!string.IsNullOrEmpty(Zennelia.Environment.TmpPath) && Directory.Exists(Zennelia.Environment.TmpPath))
                    {
                        EventLog ereignislog = new("Application");
                        // Keeps Application-log entries of type Error whose time is later than
                        // midnight today. For example, an error logged yesterday at 23:59 is
                        // excluded.
                        var failedStarts = ereignislog.Entries.Cast<EventLogEntry>().Where(c => c.TimeGenerated > DateTime.Now.Date && c.EntryType == EventLogEntryType.Error)
                            .Select(x => new { x.EntryType, x.TimeGenerated, x.Source, x.Message }).ToList();
                        var eventLogText = new System.Text.StringBuilder();
                        foreach (var error in failedStarts)
                        {
                            // Each entry becomes one line of time, type/source and message,
                            // followed by a blank line as a separator.
                            eventLogText.AppendLine(error.TimeGenerated.ToString("dd.MM.yyyy HH:mm:ss") + @": [" + error.EntryType.ToString() + @"/" + error.Source + @"] " + error.Message);
                            eventLogText.AppendLine("");
                        }
                        var eventLogFile = Path.Combine(Zennelia.Environment.TmpPath, "EventLog.log");
                        // WriteAllText overwrites any EventLog.log from an earlier report, so only
                        // the current day's errors are attached.
                        File.WriteAllText(eventLogFile, eventLogText.ToString());

                        if (File.Exists(eventLogFile))
                        {
                            Zennelia.Webservice.Controller.AttachmentData d = new();
                            d.FileName = Path.GetFileName(eventLogFile);
                            d.FilePath = eventLogFile;
                            d.FileData = File.ReadAllBytes(eventLogFile);
                            attachments.Add(d);
                        }
                    }

                    // Systeminformationen als Anhang
                    Zennelia.Webservice.Controller.AttachmentData info = new();
                    // The system info attachment exists only in memory as UTF-8 bytes, so no
                    // FilePath is set.
                    info.FileName = "SystemInfo.txt";
                    info.FileData = System.Text.Encoding.UTF8.GetBytes(reportText.ToString());
                    attachments.Add(info);

                    // Report senden
                    var reportClient = (Zennelia.Webservice.Controller.Clients.TicketReport)Zennelia.Webservice.Controller.Client2Service.GetClient(Zennelia.Webservice.Controller.ClientServiceType.TicketReport);
                    reportClient.SendFSOreport(attachments);
                };
                // Error is non-null when DoWork threw, for example from the send call or the
                // event-log read. Its message is then shown instead of the success text.
                _backgroundWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) =>
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        AddMessage(args.Error == null ? "Report erfolgreich gesendet" : "Report konnte nicht gesendet werden: " + args.Error.Message);
                        _loadingWindow.Loading = false;
                        _loadingWindow.Visible = false;
                    }));
                };
                _backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The using declaration disposes the backup dialog once its modal session ends.
        /// </summary>
        private void BackupRelease()
        {
            using BackupInstallationStick dialog = new();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Copies user-chosen files into the installed release folder and then merges their CRC
        /// values into the release's checksum data. Canceling the dialog, or selecting nothing,
        /// returns before anything is copied.
        /// </summary>
        private void InstallFiles()
        {
            List<string> files;
            using (OpenFileDialog openFileDialog = new())
            {
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                    files = openFileDialog.FileNames.ToList();
                else
                    return;
            }

            if (!files.Any())
            {
                return;
            }
            var filenames = new Dictionary<string, string>();

            foreach (var filename in files)
            {
                FileInfo file = new(filename);
                // A file whose CRC cannot be computed is skipped without a message. Only files
                // with a CRC are copied, and an existing file with the same name is overwritten.
                if (Integrity.Cryptography.Crc32.TryGetCrc32ForFile(filename, 
                    out string crcvalue))
                {
                    try
                    {
                        File.Copy(filename, Path.Combine(Directories.GetInstalledReleaseFolder(), file.Name), true);
                        AddMessage("Installiere " + file.Name);
                        // Keys are bare file names. If two selected files from different folders
                        // share a name, the second copy still overwrites the first, then Add
                        // throws and the error is reported for that name. The dictionary keeps the
                        // first CRC.
                        filenames.Add(file.Name, crcvalue);
                    }
                    catch (Exception ex)
                    {
                        AddMessage(file.Name + ": " + ex.Message);
                    }
                }
            }
            // The count covers only files that were both copied and recorded. For example,
            // selecting 3 files where one has no CRC reports 2.
            AddMessage(filenames.Count + " Dateien erfolgreich nach <" + Directories.GetInstalledReleaseFolder() + "> installiert.");

            Integrity.CrcReaderWriter writer = new(
                Release.GetInstalledReleaseName(), false, 
                true);
            // The merge runs even when no file was copied, in which case the dictionary passed is
            // empty.
            writer.MergeFiles(filenames);
        }

        /// <summary>
        /// Runs the integrity check for the active release on a background task while a modal
        /// result window is open. The task is created cold, its continuation is attached, and only
        /// then is it started. ShowDialog then blocks this method but keeps pumping messages, so
        /// the continuation's Invoke can deliver the result into the open window.
        /// </summary>
        private void CheckIntegrity()
        {
            Integrity.Checker integrityChecker = new(
                Release.GetInstalledReleaseName(), false,
                true);

            Integrity.ProgressResultWindow progressResultWindow = new();
            // The call fills result through its out parameter before the tuple's second argument
            // is evaluated, because C# evaluates arguments left to right. Item1 is the call's
            // return value, and Item2 is the filled result.
            Task<Tuple<bool, Integrity.Result>> task = new(() =>
                new Tuple<bool, Integrity.Result>(
                    integrityChecker.TryCheckValidityForActiveRelease(
                    out Integrity.Result result), result));
            task.ContinueWith(result => Invoke(new MethodInvoker(() =>
            {
                string message;
                bool success;
                // When the check ran, a valid result shows the OK text. Otherwise the checker
                // builds a message from the individual invalidity results.
                if (result.Result.Item1)
                {
                    message = result.Result.Item2.ValidityResult == Integrity.ValidityResult.Valid
                        ? Resources.IntegrityCheckOK
                        : integrityChecker.GetInvalidIntegrityCheckMessage(result.Result.Item2.InvalidityResults);
                    // The flag passed to SetMessage is true exactly when the release is not valid
                    // or the check itself failed, and false only for a valid result.
                    success = result.Result.Item2.ValidityResult != Integrity.ValidityResult.Valid;
                }
                else
                {
                    message = Resources.IntegrityCheckInvalid;
                    success = true;
                }
                progressResultWindow.SetMessage(message, success);
            })));
            task.Start();
            progressResultWindow.ShowDialog(this);
        }

        /// <summary>
        /// Opens the login data dialog modally and disposes it when it closes.
        /// </summary>
        private void ShowStaticsToGoLoginData()
        {
            using StaticsToGoLoginData dialog = new();
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Reinstalls all patches for the installed release. It stops if the process check fails or
        /// a patch check is already running. Before installing, it deletes the release's cache
        /// folder and the list file in the release folder, so the run starts without them.
        /// </summary>
        private void ReInstallPatches()
        {
            if (!CheckProcess.CheckAllClosedForPatchInstallation(ParentForm))
            {
                return;
            }
            if (MyGlobals.PatchCheckRunning)
            {
                MessageBox.Show(Resources.PatchInstallationRunning);
                return;
            }

            Directories.DeleteDirectory(Path.Combine(Directories.GetZenneliaCachePath(), Release.GetInstalledReleaseName()));
            Files.DeleteFile(Path.Combine(Directories.GetInstalledReleaseFolder(), @"_installedPatchFiles.txt"));

            // Subscribing happens on the task before the installation starts, so no progress event
            // is missed. The completion handler removes both handlers, so each run leaves none
            // behind.
            Task.Factory.StartNew(() =>
            {
                Patches.OnPatchProgress += ReInstallPatchesProgress;
                Patches.OnPatchCompleted += ReInstallPatchesCompleted;
                Patches.ExecuteInstallationAsync(Release.GetInstalledReleaseName(), LocalServer.IsEnabled());
            });
        }

        /// <summary>
        /// Appends one timestamped line. It touches a TextBox, so every caller on another thread
        /// reaches it through Invoke.
        /// </summary>
        private void AddMessage(string message)
        {
            _tbMessages.AppendText(Common.GetMessageWithTimeStamp(message) + Environment.NewLine);
        }

        /// <summary>
        /// Unsubscribes both reinstall handlers on the UI thread and then writes the final message.
        /// </summary>
        private void ReInstallPatchesCompleted(object sender, PatchCompletedEventArgs e)
        {
            Invoke((MethodInvoker)(() =>
            {
                Patches.OnPatchProgress -= ReInstallPatchesProgress;
                Patches.OnPatchCompleted -= ReInstallPatchesCompleted;
                AddMessage(e.Message);
            }));
        }

        /// <summary>
        /// Forwards each progress message from the installation thread to the message box through
        /// Invoke.
        /// </summary>
        private void ReInstallPatchesProgress(object sender, PatchProgressEventargs e)
        {
            Invoke((MethodInvoker)(() =>
          {
              AddMessage(e.Message);
          }));
        }

        /// <summary>
        /// get latest user version name, check with user, download and install
        /// </summary>
        private void UpdateFSOWithCurrentUserVersion()
        {
            // The info file is expected to hold the newest version on its first line and the
            // installer's relative file name on its second. It is downloaded into the temp folder.
            string infoFilename = "FSO.User.txt";
            string downloadAddress = DownloadFunctions.GetDownLoadAddress(DownloadFunctions.DownLoadBasePath.None, false);
            string userInfoFile = Common.WebAddressCombine(downloadAddress, "FSN", infoFilename);
            string localFile = Path.Combine(Directories.GetTempPath(), infoFilename);
            DownloadFunctions.FileDownload(userInfoFile, localFile, true, true);
            if (!File.Exists(localFile))
            {
                MessageBox.Show(Resources.FSOVersionCheckFileNotFound);
                return;
            }
            // The file is read fully. A missing file or an empty one each stop the update with
            // their own message.
            string[] content = File.ReadAllLines(localFile);
            if (content.Length == 0)
            {
                MessageBox.Show(Resources.FSOVersionCheckFileIsEmpty);
                return;
            }
            string us_version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string new_version = content[0];
            Version currVersion = new(us_version);
            Version newVersion = new(new_version);
            if (currVersion >= newVersion)
            {
                // no update
                MessageBox.Show(Resources.SelvoTorIsUpToDate);
                return;
            }
            // The second-line check comes after the version comparison, so a one-line file with an
            // older or equal version still reports up to date.
            if (content.Length < 2)
            {
                MessageBox.Show(Resources.FSOVersionCheckHasNoInformation);
                return;
            }
            string downloadFile = content[1];
            // The installer path from the info file is combined with the same download base
            // address and saved as FSO.msi in the temp folder. If the download leaves no file, the
            // method returns silently.
            string msiDownloadAddress = Common.WebAddressCombine(downloadAddress, downloadFile);
            localFile = Path.Combine(Directories.GetTempPath(), "FSO.msi");
            DownloadFunctions.FileDownload(msiDownloadAddress, localFile, true, true);
            if (!File.Exists(localFile))
            {
                // error
                return;
            }
            // Launches the downloaded installer and then ends this process at once with exit code
            // 0.
            Process.Start(localFile);
            Environment.Exit(0);
        }

        /// <summary>
        /// Lets the user pick a target folder, starting from the root path under the local machine
        /// settings, and then downloads the demo projects there. DemoFinished is given both to the
        /// constructor and to the Finished property. Canceling the folder dialog ends the action
        /// before any download starts.
        /// </summary>
        private void DownloadDemoProjects()
        {
            DownloadUnpackNoUI no = new(DemoFinished)
            {
                Finished = DemoFinished
            };
            FolderBrowserDialog selectPath = new()
            {
                SelectedPath = Settings.GetZenneliaRootPathLm(),
                Description = Resources.SelectFolderForDemoProjects
            };
            if (selectPath.ShowDialog(this) != DialogResult.OK)
                return;

            DownloadFunctions.DownloadDemoProjects(selectPath.SelectedPath, no, true);
        }
        /// <summary>
        /// show results of demo project download
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DemoFinished(object sender, DownloadUnpackCompletedEventArgs e)
        {
            // The callback can arrive off the UI thread, so the messages are marshalled. Status 0
            // appends two extra lines that name the demo folder, and any other status shows only
            // the event's message.
            Invoke((MethodInvoker)(() =>
          {
              AddMessage(e.Message);
              if (e.Status != 0)
              {
                  return;
              }
              AddMessage(Resources.DemoProjectsAlreadyExists);
              AddMessage(Resources.SeeFolder + e.Demofolder);
          }));
        }

        private TabPage GetTabpageFromName(TabControl tabs, string pageName)
        {
            // Matches on the page's Name property, not its caption, and returns null when no page
            // has that name.
            return tabs.TabPages.Cast<TabPage>().FirstOrDefault(tb => tb.Name == pageName);
        }

        /// <summary>
        /// Handler for the patch-check progress event. It relays the message to the UI thread.
        /// </summary>
        private void PatchProgress(object sender, PatchProgressEventargs e)
        {
            Invoke(new MethodInvoker(() =>
            {
                AddMessage(e.Message);
            }));
        }

        /// <summary>
        /// Handler for the patch-check completed event. It relays the final message without
        /// unsubscribing anything.
        /// </summary>
        private void PatchCompleted(object sender, PatchCompletedEventArgs e)
        {
            Invoke(new MethodInvoker(() =>
            {
                AddMessage(e.Message);
            }));
        }

        /// <summary>
        /// Nothing to load here: the panel content is built in Load and by the category buttons.
        /// </summary>
        public void InitData() { }

        public string GetTitle() => Resources.ServiceSettingsTitle;
        #region left category selection
        /// <summary>
        /// Highlights the chosen category button in orange, bold on white, and resets the other two
        /// to black, regular on whitesmoke. Each Font is created from the button's current font, so
        /// only the style changes.
        /// </summary>
        private void SetCategorySelected(Category category)
        {
            _btnPatches.ForeColor = category == Category.Patches ? Constants.ZenneliaOrange : Color.Black;
            _btnPatches.Font = new Font(_btnPatches.Font, category == Category.Patches ? FontStyle.Bold : FontStyle.Regular);
            _btnPatches.BackColor = category == Category.Patches ? Color.White : Color.WhiteSmoke;

            _btnInstallation.ForeColor = category == Category.Installation ? Constants.ZenneliaOrange : Color.Black;
            _btnInstallation.Font = new Font(_btnInstallation.Font, category == Category.Installation ? FontStyle.Bold : FontStyle.Regular);
            _btnInstallation.BackColor = category == Category.Installation ? Color.White : Color.WhiteSmoke;

            _btnMaintainance.ForeColor = category == Category.Maintainance ? Constants.ZenneliaOrange : Color.Black;
            _btnMaintainance.Font = new Font(_btnMaintainance.Font, category == Category.Maintainance ? FontStyle.Bold : FontStyle.Regular);
            _btnMaintainance.BackColor = category == Category.Maintainance ? Color.White : Color.WhiteSmoke;
        }

        private void _btnPatches_Click(object sender, EventArgs e)
        {
            SetCategoryVisible(Category.Patches);
            SetCategorySelected(Category.Patches);
        }

        /// <summary>
        /// Clears the panel and adds only the links of the chosen category. Controls.Clear removes
        /// the old labels without disposing them. A category value without a case leaves the panel
        /// empty.
        /// </summary>
        private void SetCategoryVisible(Category category)
        {
            _panelControls.Controls.Clear();
            switch (category)
            {
                case Category.Patches:
                    AddPatchFunctions();
                    break;
                case Category.Installation:
                    AddInstallationFunctions();
                    break;
                case Category.Maintainance:
                    AddMaintenanceFunctions();
                    break;
            }
        }

        private void btnInstallation_Click(object sender, EventArgs e)
        {
            SetCategoryVisible(Category.Installation);
            SetCategorySelected(Category.Installation);
        }

        private void _btnMaintainance_Click(object sender, EventArgs e)
        {

            SetCategoryVisible(Category.Maintainance);
            SetCategorySelected(Category.Maintainance);
        }

        #endregion

        /// <summary>
        /// The three groups the left-hand buttons switch between. Each group maps to one Add method
        /// in SetCategoryVisible.
        /// </summary>
        private enum Category
        {
            Patches,
            Installation,
            Maintainance
        }
    }
}
