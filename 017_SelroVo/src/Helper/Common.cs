using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelroVo.Enums;
using SelroVo.IO;
using SelroVo.Logging;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Properties;
using SelroVo.Registry;

namespace SelroVo.Helper
{
    public static class Common
    {
        private const string HeaderTitle = "ZENNELIA SelvoTor";

        /// <summary>
        /// First release that is licensed online (10Duke) instead of by the system licence file.
        /// </summary>
        private const string First10DukeRelease = "R-2025-1";

        private const string TeamViewerExe = "TeamViewerQS.exe";
        private const string EdocSetup = "eDoc.msi";
        private const string ZenneliaPdfSetup = "ZenneliaPDF.msi";

        /// <summary>
        /// Window title of the main window, with the active release; other programs find the
        /// window by it.
        /// </summary>
        public static string GetHeaderTitle()
        {
            string release = Functions.GetZenneliaLmDirectories(Constants.RegItemCurrentInstallation);
            return string.IsNullOrEmpty(release) ? HeaderTitle : HeaderTitle + " - " + release;
        }

        public static void SetFormHeader(Form form)
        {
            form.Text = GetHeaderTitle();
        }

        public static string GetMessageWithTimeStamp(string message)
        {
            return DateTime.Now.ToString("HH:mm:ss") + " " + message;
        }

        /// <summary>
        /// Release names compare character by character ("R-2024-1" &lt; "R-2025-1").
        /// </summary>
        public static bool CompatibleWith10Duke(string releaseName)
        {
            return !string.IsNullOrEmpty(releaseName) && string.CompareOrdinal(First10DukeRelease, releaseName) <= 0;
        }

        /// <summary>
        /// A drive root such as C:\ is no valid folder for data.
        /// </summary>
        public static bool IsRootFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string root = Path.GetPathRoot(path);
            return !string.IsNullOrEmpty(root) && string.Equals(root.TrimEnd('\\', '/'), path.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Joins URL parts with single '/'.
        /// </summary>
        public static string WebAddressCombine(params string[] parts)
        {
            return string.Join("/", parts.Where(p => !string.IsNullOrEmpty(p))
                                         .Select((p, i) => i == 0 ? p.TrimEnd('/') : p.Trim('/')));
        }

        /// <summary>
        /// Root of the first ready removable drive that holds a release (label file in its root);
        /// "" when there is none.
        /// </summary>
        public static string GetRemovableDisk()
        {
            try
            {
                DriveInfo drive = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable && d.IsReady &&
                                                                            File.Exists(Path.Combine(d.RootDirectory.FullName, Constants.LabelFilePublic)));
                return drive?.RootDirectory.FullName ?? string.Empty;
            }
            catch (Exception ex)
            {
                Default.Warning("GetRemovableDisk: " + ex.Message);
                return string.Empty;
            }
        }

        public static bool GetRemovableDiskStatus()
        {
            return !string.IsNullOrEmpty(GetRemovableDisk());
        }

        /// <summary>
        /// Starts FCC.exe of the active release; false when it is missing or does not start.
        /// </summary>
        public static bool StartFCC(string args = "")
        {
            string releaseFolder = Directories.GetInstalledReleaseFolder();
            string fcc = Path.Combine(releaseFolder, Constants.ProgramFCC);
            if (string.IsNullOrEmpty(releaseFolder) || !File.Exists(fcc))
            {
                Default.Warning("StartFCC: not found " + fcc);
                return false;
            }

            try
            {
                Process.Start(new ProcessStartInfo(fcc, args ?? string.Empty) { WorkingDirectory = releaseFolder });
                return true;
            }
            catch (Exception ex)
            {
                Default.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Waits until no background check runs any more, then ends the application. The open
        /// windows are hidden meanwhile when hideWindows is set. A patch check counts from the
        /// moment its status is set to running, before its task sets the flag.
        /// </summary>
        public static void CloseFsoAfterAllChecksDone(bool hideWindows)
        {
            if (hideWindows)
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Hide();
                }
            }

            while (MyGlobals.TaskDbCheckRunning || MyGlobals.PatchCheckRunning || MyGlobals.ReleaseCheckRunning ||
                   MyGlobals.FSNCheckRunning || MyGlobals.LicenseCheckRunning || MyGlobals.DbAvailableCheckRunning ||
                   Functions.GetZenneliaCuManagementInt(Constants.RegItemPatchStatus) == (int) CheckStatus.Runnung)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            Application.Exit();
        }

        /// <summary>
        /// Downloads the TeamViewer QuickSupport program from the download server (stored there as
        /// TeamViewerQS.ID) and starts it; a small window shows the download.
        /// </summary>
        public static void StartTeamViewerWithDialog()
        {
            string localFile = Path.Combine(Directories.GetTempPath(), TeamViewerExe);
            using (Form wait = new Form { Text = "Teamviewer", Width = 360, Height = 100, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
            {
                wait.Controls.Add(new Label { Text = Resources.DownloadRunningBePatient, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
                try
                {
                    wait.Show();
                    Application.DoEvents();
                    DownloadFunctions.FileDownload(WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), Constants.TeamviewerInstallFileName), localFile, true, true);
                    wait.Close();
                    if (!File.Exists(localFile))
                    {
                        MessageBox.Show(Resources.FunctionNotAvailable, "Teamviewer");
                        return;
                    }

                    Process.Start(localFile);
                }
                catch (Exception ex)
                {
                    Default.Error(ex);
                    MessageBox.Show(ex.Message, "Teamviewer");
                }
            }
        }

        /// <summary>
        /// Installs eDoc and then the PDF printer; 0 on success, 1 otherwise (admin rights needed).
        /// </summary>
        public static int InstallEdocWithZenneliaPDF()
        {
            int result = InstallAddon(EdocSetup);
            return result == 0 ? InstallFRILOPDFOnly() : result;
        }

        /// <summary>
        /// Installs the PDF printer; 0 on success, 1 otherwise (admin rights needed).
        /// </summary>
        public static int InstallFRILOPDFOnly()
        {
            return InstallAddon(ZenneliaPdfSetup);
        }

        /// <summary>
        /// Downloads the setup from the add-on folder of the download server and runs it silently.
        /// </summary>
        private static int InstallAddon(string msi)
        {
            try
            {
                string localFile = Path.Combine(Directories.GetZenneliaCachePath(), msi);
                DownloadFunctions.FileDownload(WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), Constants.WebFolderZenneliaAddon, msi), localFile, true, true);
                if (!File.Exists(localFile))
                {
                    Default.Error("Setup not found: " + msi);
                    return 1;
                }

                using (Process process = Process.Start(new ProcessStartInfo("msiexec.exe", "/i \"" + localFile + "\" /qn") { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    Default.Info(msi + " exit code " + process.ExitCode);
                    return process.ExitCode == 0 ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                Default.Error(msi + ": " + ex.Message);
                return 1;
            }
        }
    }
}
