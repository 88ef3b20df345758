using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvveMex;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Integrity;
using SelroVo.Registry;
using Xunit;
using Zennelia.Tests.SelroVoBase;
using Zennelia.Tests.SelroVoViews;
using static Zennelia.Tests.Programs.MonoRegistryFiles;

namespace Zennelia.Tests.Programs
{
    /// <summary>
    /// The update notifier's jobs: its start as a process against the download stand-in, with a
    /// registry of its own (Mono's user and machine stores in a temp folder); its tray menu, popup
    /// and integrity check on its Main form in this process.
    /// </summary>
    public class UpdateCheckerTests : IDisposable
    {
        /// <summary>
        /// Folder form of the vendor key, used below the temp registry roots the notifier process
        /// is pointed at.
        /// </summary>
        private const string Company = "software/valsatec + beldevan gmbh";
        /// <summary>
        /// Unique per test instance; it is the process's HOME, holds its machine registry and is
        /// deleted in Dispose.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "notifier-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Registry snapshots taken by Keep, put back in Dispose.
        /// </summary>
        private readonly List<IDisposable> _restore = new List<IDisposable>();

        /// <summary>
        /// CodeBase rather than Location, so this is the build output folder with the notifier exe
        /// even when the test assembly runs from a shadow copy.
        /// </summary>
        internal static string Bin => Path.GetDirectoryName(new Uri(typeof(UpdateCheckerTests).Assembly.CodeBase).LocalPath);

        [Theory]
        [InlineData(0, "0", "0")]
        [InlineData(1, "8", "0")]
        [InlineData(2, "8", "2")]
        public void StartRunsTheChecksInternetCheckStatusAsksFor(int check, string patchStatus, string releaseStatus)
        {
            // R-2024-1 is registered but its folder is missing; the stand-in offers R-2024-2.
            Write(Path.Combine(_root, ".mono/registry/CurrentUser", Company, "globals/settings"),
                  ("AlternateServer", "http://127.0.0.1:8090/"), ("InternetCheckStatus", check.ToString()));
            // LocalMachine lives under MONO_REGISTRY_PATH (_root/machine), CurrentUser under
            // HOME/.mono/registry.
            Write(Path.Combine(_root, "machine/LocalMachine", Company, "globals/directories"),
                  ("current", "R-2024-1"), ("InstallPath", Path.Combine(_root, "inst")));
            string management = Path.Combine(_root, ".mono/registry/CurrentUser", Company, "management");
            string[] statuses = { "PatchStatus", "ReleaseStatus", "FSOStatus" };

            // UseShellExecute must be false for EnvironmentVariables to reach the process.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Zennelia.UpdateChecker.exe") + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = _root;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_root, "machine");
            Dictionary<string, string> values;
            using (Process notifier = Process.Start(start))
            {
                // Each check sets its status to -1 when it starts; its result replaces it. Done when
                // no status is -1 in two reads in a row.
                Stopwatch watch = Stopwatch.StartNew();
                // now is the joined values once all three statuses exist and none is -1, else
                // null; last is the read before it.
                string last = null, now = null;
                do
                {
                    // Polled every 500 ms, so a pass takes at least two reads, about 1 s; after 40
                    // s the last read is asserted as it stands.
                    System.Threading.Thread.Sleep(500);
                    values = Read(management);
                    last = now;
                    now = statuses.All(values.ContainsKey) && statuses.All(s => values[s] != "-1") ? string.Join(";", values) : null;
                } while ((now == null || now != last) && watch.Elapsed.TotalSeconds < 40);

                // The test ends the process itself; waiting lets it release its registry files
                // before Dispose deletes _root.
                notifier.Kill();
                notifier.WaitForExit(5000);
            }

            Assert.Equal(patchStatus, values["PatchStatus"]);
            Assert.Equal(releaseStatus, values["ReleaseStatus"]);
            // ReleasePending must exist even when no release check ran, or the lookup throws
            // instead of comparing.
            Assert.Equal(check == 2 ? "R-2024-2" : "", values["ReleasePending"]);
        }

        [Fact]
        public void CheckForUpdatesWithoutServerShowsTheNoConnectionPopup()
        {
            // Snapshot before the change so Dispose restores the user's server.
            Keep(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "AlternateServer");
            // A local port with no server, so the check cannot connect.
            Functions.SetZenneliaCuSettings("AlternateServer", "http://127.0.0.1:9/");
            using (Main main = NewMain())
            {
                // Item 0 is the menu's check for updates.
                Menu(main).Items[0].PerformClick();

                // Single fails if another test's popup is still open, hence Close or Dispose at
                // each test's end.
                UpdateWindow popup = Application.OpenForms.OfType<UpdateWindow>().Single();
                Assert.True(popup.NoConnection && popup.Visible);
                popup.Close();
            }
        }

        [Fact]
        public void PendingUpdatesShowThePopupWithTheirButtons()
        {
            using (Main main = NewMain())
            {
                // Set after NewMain, whose snapshot covers these values, so Dispose puts them
                // back.
                Functions.SetZenneliaCuManagement("ReleaseStatus", 2);
                Functions.SetZenneliaCuManagement("PatchStatus", 3);
                // The forced show of "Check for updates"; a pending update alone first asks user32
                // for the main window, which Mono does not have.
                typeof(Main).GetMethod("SetUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { true });

                UpdateWindow popup = Application.OpenForms.OfType<UpdateWindow>().Single();
                Assert.True(Ui.Field<Button>(popup, "_btnReleaseUpdate").Visible);
                Assert.True(Ui.Field<Button>(popup, "_btnPatchUpdate").Visible);
                Assert.False(Ui.Field<Button>(popup, "_btnFsoUpdate").Visible);
                Ui.Field<Button>(popup, "_btnPatchUpdate").PerformClick();
                // The button only hides the popup; Dispose removes it from OpenForms.
                Assert.False(popup.Visible);
                popup.Dispose();
            }
        }

        [Fact]
        public void FailedIntegrityCheckShowsItsResult()
        {
            const string release = "R-Integrity-Notifier";
            Keep(RegistryHive.LocalMachine, Constants.KeyZenneliaDirectories, "current", "InstallPath");
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "current", RegistryHive.LocalMachine, release);
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "InstallPath", RegistryHive.LocalMachine, _root);
            // The release folder gets only its label file, never FCC.exe, which the cache list
            // names.
            Directory.CreateDirectory(Path.Combine(_root, release));
            File.WriteAllText(Path.Combine(_root, release, Constants.LabelFileInstallation), release);
            // The cache lies in the real cache path outside _root, so the finally block removes
            // it.
            string cache = Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), release);
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "_crc.txt"), "FCC.exe;00000000");
            try
            {
                using (Main main = NewMain())
                {
                    string message = null;
                    // A Forms timer ticks on this thread's message loop, whichever loop pumps it,
                    // so it still reads and closes the result window if it is shown modally.
                    var timer = new Timer { Interval = 200, Enabled = true };
                    timer.Tick += (sender, args) =>
                    {
                        ProgressResultWindow window = Application.OpenForms.OfType<ProgressResultWindow>().FirstOrDefault();
                        message = window == null ? null : Ui.Field<Label>(window, "lbMessage").Text;
                        window?.Close();
                    };
                    typeof(Main).GetMethod("SetUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { false });
                    // message stays null if no window appears within 20 s; Assert.Contains then
                    // fails.
                    for (Stopwatch watch = Stopwatch.StartNew(); message == null && watch.Elapsed.TotalSeconds < 20;)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }

                    timer.Dispose();
                    Assert.Contains("FCC.exe", message);
                }
            }
            finally
            {
                Directory.Delete(cache, true);
            }
        }

        public void Dispose()
        {
            // Registry first, then the folder the temp registry points into.
            _restore.ForEach(r => r.Dispose());
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// The notifier's form as Program.Main makes it, with no checks at start (InternetCheckStatus 0).
        /// </summary>
        private Main NewMain()
        {
            // Snapshots every value the form or a test writes, restored in Dispose.
            Keep(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "InternetCheckStatus");
            Keep(RegistryHive.CurrentUser, Constants.KeyZenneliaManagement, "PatchStatus", "ReleaseStatus", "FSOStatus", "PatchPending",
                 "ReleasePending", "FSOPending", "FSORequired");
            Functions.SetZenneliaCuSettings("InternetCheckStatus", 0);
            var main = new Main { Text = "ZenneliaUpdateNotifier" };
            // Reading Handle creates the window without showing it.
            Assert.NotEqual(IntPtr.Zero, main.Handle);
            return main;
        }

        private void Keep(RegistryHive hive, string key, params string[] names)
        {
            _restore.Add(new RegistrySnapshot(hive, key, names));
        }

        private static ContextMenuStrip Menu(Main main)
        {
            return Ui.Field<NotifyIcon>(main, "_updateNotifyicon").ContextMenuStrip;
        }
    }
}
