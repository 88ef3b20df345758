/*
 * Runs an invisible form whose only visible part is a tray icon, and uses it to drive update
 * checks. The constructor builds the icon and its menu, then requests the patch, release and FSO
 * checks. Each check's completion handler writes a status value and a pending message through
 * Functions, then calls CheckForUpdates. CheckForUpdates reads those statuses back in SetUpdate,
 * which can run a one-time integrity check and pops up an UpdateWindow in the lower-right corner
 * of the primary screen. Other processes can ask for a delayed check or a shutdown by sending
 * WM_COPYDATA to this window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelroVo;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.Integrity;
using SelroVo.Logging;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Registry;
using Registry = SelroVo.Registry;

namespace EvveMex;

public class Main : Form
{
    [DllImport("User32.dll")]
    private static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("User32.dll")]
    private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int ShowWindow(IntPtr hWnd, uint message);

    /// <summary>
    /// Created in BuildContextMenu. It is hidden before each Environment.Exit call in this class,
    /// so the icon does not remain in the tray after the process ends.
    /// </summary>
    private NotifyIcon _updateNotifyicon;

    /// <summary>
    /// Set as soon as an integrity check starts, so CheckIntegrity runs at most once per Main
    /// instance, however often SetUpdate is called.
    /// </summary>
    private bool _integrityCheckRan;

    /// <summary>
    /// Set by the Check for Updates menu item. It makes StartUpdateCheck test whether the server is
    /// reachable, and it makes the next CheckForUpdates show the window even when nothing is
    /// pending.
    /// </summary>
    private bool _forceShowUpdateWindow;
    /// <summary>
    /// Created lazily by ShowUpdate and reused after that. The no-connection window is always a
    /// separate, new instance.
    /// </summary>
    private UpdateWindow _updateWindow;

    private const uint SW_SHOW = 5;

    /// <summary>
    /// When true, the next activation of this form brings the window titled by
    /// Common.GetHeaderTitle to the front. The flag is cleared on that activation.
    /// </summary>
    public bool FOCUS_FSO = false;

    private System.ComponentModel.IContainer components;

    public Main()
    {
        InitializeComponent();

        BuildContextMenu();
        StartUpdateCheck(false);
    }

    /// <summary>
    /// Called by each check-completion handler. It reads and clears the force flag before
    /// marshalling to the UI thread with Invoke. Only the first completion after a forced request
    /// therefore shows the window unconditionally; later completions evaluate the statuses
    /// normally.
    /// </summary>
    private void CheckForUpdates()
    {
        var showUpdateWindow = _forceShowUpdateWindow;
        _forceShowUpdateWindow = false;
        Invoke(new Action(() => { SetUpdate(showUpdateWindow); }));
    }

    /// <summary>
    /// Keeps the form out of sight: no taskbar entry, a tool-window style that also keeps it out of
    /// Alt+Tab, and zero opacity.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        Visible = false;
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        ShowInTaskbar = false;
        Opacity = 0;
        base.OnLoad(e);
    }

    /// <summary>
    /// Returns true when it showed the window. Example: PatchStatus 3 and ReleaseStatus 0 skips
    /// CheckIntegrity and shows the window. All statuses 0 without force runs CheckIntegrity and
    /// returns false, and a left click on the tray icon then opens SelvoTor.exe instead.
    /// </summary>
    private bool SetUpdate(bool forceShow)
    {
        var patchStatus = Functions.GetZenneliaCuManagementInt("PatchStatus");
        var releaseStatus = Functions.GetZenneliaCuManagementInt("ReleaseStatus");
        var fsoStatus = Functions.GetZenneliaCuManagementInt("FSOStatus");

        if (patchStatus != 3) CheckIntegrity();
        if ((releaseStatus == 2 || patchStatus == 3 || fsoStatus == 2) || forceShow)
        {
            // Forced shows skip this refresh request to the open SelvoTor.exe window.
            if (!forceShow)
                UpdateFsoUpdateButtons();

            ShowUpdate();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts SelvoTor.exe from the entry assembly's directory with the given argument.
    /// Does nothing if that directory cannot be resolved. Static so UpdateWindow can call it.
    /// </summary>
    public static void BringFsoToFront(string parameter = "/fcc")
    {
        // GetEntryAssembly can return null. The null-conditional then passes null to
        // GetDirectoryName, which returns null, and the check below catches that.
        var path = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);

        if (string.IsNullOrEmpty(path))
            return;

        Process.Start(Path.Combine(path, "SelvoTor.exe"), parameter);
    }

    private void ShowUpdate()
    {
        if (_updateWindow == null)
            _updateWindow = new UpdateWindow
            {
                ShowInTaskbar = false,
                TopMost = true,
                WindowState = FormWindowState.Normal,
                StartPosition = FormStartPosition.Manual
            };

        // Anchors the window's bottom-right corner to the working area's bottom-right corner.
        // Example: a 1920x1040 working area and a 400x200 window gives location (1520, 840).
        _updateWindow.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Right - _updateWindow.Width, Screen.PrimaryScreen.WorkingArea.Bottom - _updateWindow.Height);
        // Once an FSO update is launched from the window, this process hides its tray icon and
        // exits.
        _updateWindow.FsoUpdateStarted += (sender, args) => Invoke(new Action(() =>
        {
            _updateNotifyicon.Visible = false;
            Environment.Exit(0);
        }));
        _updateWindow.ShowWindow();
    }

    /// <summary>
    /// Right clicks open this menu. Only its Check for Updates item forces the window, while a left
    /// click shows the window only when something is pending.
    /// </summary>
    private void BuildContextMenu()
    {
        var contextMenu = new ContextMenuStrip();
        contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.CheckForUpdates, null, (sender, args) =>
        {
            _forceShowUpdateWindow = true;
            StartUpdateCheck();
        }));
        contextMenu.Items.Add(new ToolStripSeparator());
        contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Settings, null, (sender, args) => { BringFsoToFront("/settings"); }));
        contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Fso, null, (sender, args) => { BringFsoToFront("/fcc"); }));
        contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Website, null, (sender, args) => { Process.Start("https://www.vendor.example"); }));
        contextMenu.Items.Add(new ToolStripSeparator());
        contextMenu.Items.Add(new ToolStripMenuItem(Properties.Resources.Quit, null, (sender, args) =>
        {
            _updateNotifyicon.Visible = false;
            Environment.Exit(0);
        }));
        contextMenu.ShowCheckMargin = false;
        contextMenu.ShowImageMargin = false;

        _updateNotifyicon = new NotifyIcon
        {
            Icon = SelroVo.Properties.Resources.Zennelia_white,
            Visible = true,
            ContextMenuStrip = contextMenu
        };
        // Right clicks are left to the ContextMenuStrip; only the left button is handled here.
        _updateNotifyicon.MouseClick += (sender, eventArgs) =>
        {
            if (eventArgs.Button == MouseButtons.Left)
                if (!SetUpdate(false))
                    BringFsoToFront("/fcc");
        };
    }

    /// <summary>
    /// The delayed form is used for WM_COPYDATA requests. It sleeps 5000 ms on a thread-pool task,
    /// then uses Invoke to run the parameterless overload on the UI thread.
    /// </summary>
    private void StartUpdateCheck(bool delay)
    {
        if (delay)
        {
            System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
            {
                System.Threading.Thread.Sleep(5000);
                Invoke(new Action(StartUpdateCheck));
            }));
        }
        else
        {
            StartUpdateCheck();
        }
    }

    /// <summary>
    /// Returns early in two cases. The first is a forced check while the server is unreachable,
    /// which shows the no-connection window instead. The second is when any running flag is still
    /// set, so a new round is not started while one is in progress.
    /// </summary>
    private void StartUpdateCheck()
    {
        if (_forceShowUpdateWindow && !DownloadFunctions.IsServerReachable())
        {
            ShowNoConnectionWindow();
            return;
        }

        if (MyGlobals.PatchCheckRunning || MyGlobals.ReleaseCheckRunning || MyGlobals.FSNCheckRunning)
            return;

        Functions.ClearCheckStatus();

        // A value of 0 runs no check, 2 runs the patch, release and FSO checks, and any other
        // nonzero value runs only the patch check.
        var internetCheckState = Registry.Settings.GetInternetCheckStatus();

        // start patch, release and fso-Update-Request
        if (internetCheckState != 0)
        {
            var updateFunctions = new UpdateFunctions();

            // Setting the status to -1 before the check starts keeps SetUpdate's tests for 2 or 3
            // false until the completion handler writes the real value.
            Functions.SetZenneliaCuManagement("PatchStatus", -1);
            // The event is static. PatchCheckComplete unsubscribes itself on completion, so
            // repeated checks do not pile up handlers.
            Patches.OnPatchCompleted += PatchCheckComplete;
            updateFunctions.CheckPatches();

            if (internetCheckState == 2)
            {
                // The running flags set here are cleared by ReleaseCheckCompleted and
                // FSNCheckCompleted.
                MyGlobals.ReleaseCheckRunning = true;
                Functions.SetZenneliaCuManagement("ReleaseStatus", -1);
                updateFunctions.CheckForNextRelease(ReleaseCheckCompleted);

                MyGlobals.FSNCheckRunning = true;
                Functions.SetZenneliaCuManagement("FSOStatus", -1);
                updateFunctions.OnFsoCheckCompleted += FSNCheckCompleted;
                updateFunctions.CheckFsnAsync(false);
            }
        }
    }

    /// <summary>
    /// Builds a fresh window instead of reusing _updateWindow. With NoConnection set, the window
    /// shows only the no-connection text and closes itself after 5 seconds, unless the mouse has
    /// entered it.
    /// </summary>
    private void ShowNoConnectionWindow()
    {
        Invoke(new Action(() =>
        {
            var updateWindow = new UpdateWindow
            {
                ShowInTaskbar = false,
                TopMost = true,
                WindowState = FormWindowState.Normal,
                StartPosition = FormStartPosition.Manual
            };
            updateWindow.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Right - updateWindow.Width, Screen.PrimaryScreen.WorkingArea.Bottom - updateWindow.Height);
            updateWindow.NoConnection = true;
            updateWindow.ShowWindow();
        }));
    }

    /// <summary>
    /// The three completion handlers share one pattern. A nonzero status stores the event's message
    /// as the pending text; otherwise an empty string replaces it. The status goes to the
    /// management store, a nonempty message is also copied to FSORequired, and CheckForUpdates then
    /// reevaluates.
    /// </summary>
    private void FSNCheckCompleted(object sender, FsoCheckCompletedEventArgs e)
    {
        MyGlobals.FSNCheckRunning = false;
        var finalResult = string.Empty;

        if (e.FSNStatus != 0)
            finalResult = e.Message;

        Functions.SetZenneliaCuManagement("FSOPending", finalResult);
        Functions.SetZenneliaCuManagement("FSOStatus", Convert.ToInt32(e.FSNStatus));

        SetFSORequired(finalResult);
        CheckForUpdates();
    }

    private void ReleaseCheckCompleted(object sender, ReleaseCheckCompletedEventargs e)
    {
        MyGlobals.ReleaseCheckRunning = false;
        var finalResult = string.Empty;

        if (e.ReleaseStatus != 0)
            finalResult = e.Message;

        Functions.SetZenneliaCuManagement("ReleasePending", finalResult);
        Functions.SetZenneliaCuManagement("ReleaseStatus", Convert.ToInt32(e.ReleaseStatus));

        SetFSORequired(finalResult);
        CheckForUpdates();
    }

    private void PatchCheckComplete(object sender, PatchCompletedEventArgs e)
    {
        Patches.OnPatchCompleted -= PatchCheckComplete;
        var finalResult = string.Empty;

        if (e.PatchStatus != 0)
            finalResult = e.Message;

        Functions.SetZenneliaCuManagement("PatchPending", finalResult);
        // Stores PatchStatusValue, not the PatchStatus tested above; SetUpdate compares the stored
        // value with 3.
        Functions.SetZenneliaCuManagement("PatchStatus", e.PatchStatusValue);
        SetFSORequired(finalResult);
        CheckForUpdates();
    }

    /// <summary>
    /// Skips when a check already ran, in developer or internal mode, or when the
    /// DisableIntegrityCheckOnStart setting is 1. The flag is set before the background task
    /// starts, so a SetUpdate call during the check does not start a second one.
    /// </summary>
    private void CheckIntegrity()
    {
        if (_integrityCheckRan || Registry.Settings.GetDeveloperStatus() || Registry.Settings.GetInternalStatus() || Convert.ToInt32(Functions.GetZenneliaCuSettings("DisableIntegrityCheckOnStart")) == 1)
            return;

        _integrityCheckRan = true;

        var progressResultWindow = new ProgressResultWindow();
        progressResultWindow.StartPosition = FormStartPosition.CenterScreen;
        progressResultWindow.TopMost = true;

        var checker = new Checker(Release.GetInstalledReleaseName(), deep: false, firstInstall: true);

        new System.Threading.Tasks.TaskFactory().StartNew(() =>
            {
                var passedIntegrityCheck = true;
                var invalidIntegrityCheckMessage = string.Empty;

                // If TryCheckValidityForActiveRelease returns false, the check counts as passed
                // and no dialog appears.
                if (checker.TryCheckValidityForActiveRelease(out var result))
                    if (result.ValidityResult == ValidityResult.Invalid)
                    {
                        passedIntegrityCheck = false;
                        invalidIntegrityCheckMessage = checker.GetInvalidIntegrityCheckMessage(result.InvalidityResults);
                    }

                return new KeyValuePair<bool, string>(passedIntegrityCheck, invalidIntegrityCheckMessage);
            })
            .ContinueWith(x =>
            {
                // Only an Invalid result reaches the UI. The continuation runs off the UI thread,
                // so the dialog is shown through Invoke.
                if (!x.Result.Key)
                    Invoke(new MethodInvoker(delegate()
                    {
                        // SelvoTor.exe is opened with /fcc before the result dialog, which then
                        // runs modally.
                        BringFsoToFront("/fcc");
                        progressResultWindow.SetMessage(x.Result.Value, true);
                        progressResultWindow.ShowDialog();
                    }));
            });
    }

    /// <summary>
    /// An empty message leaves any earlier FSORequired value in place, because nothing is written.
    /// </summary>
    private static void SetFSORequired(string mess)
    {
        if (string.IsNullOrEmpty(mess))
            return;

        Functions.SetZenneliaCuManagement("FSORequired", mess);
    }

    /// <summary>
    /// Only dwData is read from the copy-data structure. 1338 schedules a delayed check and 1339
    /// hides the icon and exits; other values are ignored. WM_COPYDATA never reaches base.WndProc,
    /// and marshalling errors are logged as warnings.
    /// </summary>
    protected override void WndProc(ref Message message)
    {
        if (message.Msg == NativeMethods.WM_COPYDATA)
            try
            {
                var comandLineArguments = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(message.LParam, typeof(NativeMethods.COPYDATASTRUCT));
                // IntPtr.ToInt32 throws OverflowException on 64-bit when the value exceeds Int32;
                // the catch below logs it.
                var dataRef = comandLineArguments.dwData.ToInt32();

                switch (dataRef)
                {
                    //Check Updates Request
                    case 1338:
                        StartUpdateCheck(true);
                        break;
                    //Close Update-Checker
                    case 1339:
                        _updateNotifyicon.Visible = false;
                        Environment.Exit(0);
                        break;
                }
            }
            catch (Exception ex)
            {
                Default.Warning(ex.ToString());
            }
        else
            base.WndProc(ref message);
    }

    private void Main_Activated(object sender, EventArgs e)
    {
        if (!FOCUS_FSO)
            return;

        FOCUS_FSO = false;

        var titel = Common.GetHeaderTitle();
        // With a null class name, FindWindow matches any top-level window whose title is exactly
        // this text.
        var windowHandle = FindWindow(null, titel);
        if (windowHandle != IntPtr.Zero)
        {
            SetForegroundWindow(windowHandle);
            ShowWindow(windowHandle, SW_SHOW);
        }
    }

    /// <summary>
    /// Starts SelvoTor.exe with /checkupdates only while a window with the header title exists;
    /// otherwise it does nothing.
    /// </summary>
    private void UpdateFsoUpdateButtons()
    {
        var title = Common.GetHeaderTitle();
        var hWnd = FindWindow(null, title);

        if (hWnd != IntPtr.Zero)
            BringFsoToFront("/checkupdates");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// The FormBorderStyle None set here is replaced by SizableToolWindow in OnLoad. Activated is
    /// the only event wired in this method.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
        SuspendLayout();
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        FormBorderStyle = FormBorderStyle.None;
        Name = "Main";
        ShowInTaskbar = false;
        Activated += Main_Activated;
        ResumeLayout(false);
    }
}
