using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Dialogs;
using SelroVo.Registry;
using Settings = SelroVo.Settings;
using Xunit;
using Zennelia.Tests.SelroVoBase;
using Zennelia.Tests.SelroVoViews;
using static Zennelia.Tests.Programs.MonoRegistryFiles;

namespace Zennelia.Tests.Programs
{
    /// <summary>
    /// SelvoTor's jobs from its start. SelvoTor.exe runs as a process with a registry of its own
    /// (Mono's user and machine stores in a temp folder) against the download stand-in; the jobs
    /// that wait for a click in a dialog run through FsoApp and Settings in this process.
    /// </summary>
    public class SelvoTorTests : IDisposable
    {
        /// <summary>
        /// This is used as a folder path inside the Mono registry stores of the process runs. The
        /// in-process registry goes through the Constants keys.
        /// </summary>
        private const string Company = "software/valsatec + beldevan gmbh";
        private const string Release = "R-2024-2";
        /// <summary>
        /// The trailing slash is needed because download paths are appended by plain concatenation.
        /// </summary>
        private const string Server = "http://127.0.0.1:8090/";
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own root folder and
        /// registry stores.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "selvotor-" + Guid.NewGuid().ToString("N"));
        private readonly List<IDisposable> _restore = new List<IDisposable>();

        private string ReleaseFolder => Path.Combine(_root, "inst", Release);

        /// <summary>
        /// The management key of the process's user store. HOME is _root, so the store is under
        /// _root/.mono.
        /// </summary>
        private string Management => Path.Combine(_root, ".mono/registry/CurrentUser", Company, "management");

        /// <summary>
        /// Loaded by name. The FsoApp methods used are non-public and static and are reached by
        /// reflection.
        /// </summary>
        private static Type FsoApp => Assembly.Load("SelvoTor").GetType("SelvoTor.FsoApp");

        [Fact]
        public void NormalStartRunsThePatchProgramAndShowsTheStartWindow()
        {
            Installed(("UpdateNotifications", "1"));
            Assert.True(Shows("", "ZENNELIA SelvoTor - " + Release));
            // The log beside ZenneliaPatch.exe shows that the patch program was started.
            Assert.True(File.Exists(Path.Combine(ReleaseFolder, "ZenneliaPatch.exe.log")));
        }

        [Theory]
        [InlineData("/Service", "Service")]
        [InlineData("/release", "Installationen")]
        [InlineData("/fcc", "ZENNELIA SelvoTor - " + Release)]
        [InlineData("/showreleaseinfo", Release)]
        [InlineData("/teamviewer", "Teamviewer")]
        public void OptionsShowTheirWindow(string option, string window)
        {
            // /teamviewer: the download stand-in has no TeamViewer, the program says so. (/database
            // needs the connection list the database check of a normal start makes.)
            Installed();
            using (new NoLicence())
            {
                Assert.True(Shows(option, window));
            }
        }

        [Fact]
        public void ShowPatchesListsThePatchesTheCheckFound()
        {
            Installed(("InternetCheckStatus", "1"));
            // /checkonly runs first so that /showpatches has check results to list.
            Assert.Equal(0, Run("/checkonly"));
            Assert.True(Shows("/showpatches", "Patchinformationen"));
        }

        [Fact]
        public void FirstStartWithoutReleaseOffersTheNextRelease()
        {
            Installed();
            // This replaces the directories key written by Installed, leaving only InstallPath.
            // There is no current release.
            Write(Path.Combine(_root, "machine/LocalMachine", Company, "globals/directories"), ("InstallPath", Path.Combine(_root, "inst")));
            using (new NoLicence())
            {
                Assert.True(Shows("", "Neues Release installieren"));
                // NoLicence deleted the licence, so this one was written by the start.
                // NoLicence.Dispose removes it again.
                Assert.True(LicenseFunctions.ZenneliaSystemLicenseExists());
            }
        }

        [Fact]
        public void CheckOnlyStoresTheCheckResultsAndCloses()
        {
            Installed(("InternetCheckStatus", "2"));
            Assert.Equal(0, Run("/checkonly"));

            Dictionary<string, string> values = Read(Management);
            Assert.Equal("3", values["PatchStatus"]);
            Assert.Equal("0", values["ReleaseStatus"]);
            Assert.Equal("0", values["FSOStatus"]);
        }

        [Fact]
        public void StartFccDirectlyStartsFccInsteadOfTheStartWindow()
        {
            Installed(("StartFccDirectly", "1"), ("InternetCheckStatus", "0"));
            // The exit code is left out: the database check still running in the background may
            // show its message while the process ends (the machine-wide connection list is shared).
            Run("");
            // The log beside FCC.exe shows that FCC was started.
            Assert.True(File.Exists(Path.Combine(ReleaseFolder, "FCC.exe.log")));
        }

        [Theory]
        [InlineData("/downloaddemoprojects", "DemoProjects")]
        [InlineData("/downloaddemoprojectsfolders", "DemoProjectsFolders")]
        public void DemoProjectsAreDownloadedIntoTheGivenFolder(string option, string folder)
        {
            // The demo download needs only the server setting, not an installed release.
            Write(Path.Combine(_root, ".mono/registry/CurrentUser", Company, "globals/settings"), ("AlternateServer", Server));
            string target = Directory.CreateDirectory(Path.Combine(_root, "demo")).FullName;
            Assert.Equal(0, Run(option + " \"" + target + "\""));
            Assert.True(File.Exists(Path.Combine(target, folder, "Durchlauftraeger", "Projekt.txt")));
        }

        [Theory]
        [InlineData("/uninstall", true)]
        [InlineData("/uninstallprograms", false)]
        [InlineData("/UninstallFrilo", false)]
        public void UninstallDeactivatesTheRelease_WithProgramsAlsoDeletesItsFolder(string option, bool folderStays)
        {
            Installed();
            Assert.Equal(0, Run(option));
            // The release is deactivated by removing current from the machine store.
            Assert.False(Read(Path.Combine(_root, "machine/LocalMachine", Company, "globals/directories")).ContainsKey("current"));
            Assert.Equal(folderStays, Directory.Exists(ReleaseFolder));
        }

        [Theory]
        [InlineData("/installfrilopdf", "ZenneliaPDF.msi")]
        [InlineData("/installedocfrilopdf", "eDoc.msi")]
        public void PrinterInstallationsDownloadTheSetupAndReportTheFailedInstallerInTheExitCode(string option, string setup)
        {
            // msiexec cannot start under Mono
            Installed();
            string downloaded = Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), setup);
            // Deleted first, so a file from an earlier run cannot satisfy the check below.
            File.Delete(downloaded);
            Assert.Equal(1, Run(option));
            Assert.True(File.Exists(downloaded));
        }

        [Fact]
        public void FirstStartInstallsTheNextReleaseFromTheDownloadServerAndActivatesIt()
        {
            InstalledHere();
            // Removing current and the release folder forces an install from the download server.
            // Flush writes the change to disk at once.
            Functions.DeleteEntryLM(Constants.KeyZenneliaDirectories, "current");
            Registry.LocalMachine.OpenSubKey(Constants.KeyZenneliaDirectories).Flush();
            Directory.Delete(ReleaseFolder, true);

            object installed = null;
            using (new NoLicence())
            {
                // the start's licence step, as Main runs it before the release check
                Assert.True((bool)FsoApp.GetMethod("LicenseInstalled", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
                // Tag marks a clicked form. The timer ticks every 500 ms and would otherwise click
                // the same dialog again. NextReleaseName must be filled before OK counts.
                Closing(form =>
                {
                    if (form is NextRelease next && next.Visible && !string.IsNullOrEmpty(next.NextReleaseName) && form.Tag == null)
                    {
                        form.Tag = "clicked";
                        Ui.Field<Button>(form, "CmdOK").PerformClick();
                    }
                }, () => installed = FsoApp.GetMethod("EnsureReleaseInstalled", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "" }));
            }

            Assert.True((bool)installed);
            Assert.Equal(Release, Functions.GetZenneliaLmDirectories("current"));
            Assert.True(File.Exists(Path.Combine(ReleaseFolder, "FCC.exe")));
        }

        [Fact]
        public void MissingRootFolderIsReplacedThroughTheAdminProgramBeforeTheUserPathsFollow()
        {
            InstalledHere();
            // The old root is never created, which is the missing root folder the check must
            // notice.
            string oldRoot = Path.Combine(_root, "old"), newRoot = Directory.CreateDirectory(Path.Combine(_root, "new")).FullName;
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "RootPath", RegistryHive.LocalMachine, oldRoot);
            // The user path under the old root must follow the new root (asserted below).
            Functions.SetZenneliaCuDirectories(Constants.RegItemUserPath, Path.Combine(oldRoot, "User"));

            // The job is Settings.Check itself. Its dialogs are answered by the timer.
            Closing(form =>
            {
                if (form is CheckRootFolder && form.Visible && form.Tag == null)
                {
                    form.Tag = "clicked";
                    Ui.Field<TextBox>(form, "txNewRootPath").Text = newRoot;
                    Ui.Field<Button>(form, "CmdOK").PerformClick();
                }
                else if (form.GetType().Name == "MessageBoxForm")
                {
                    // the connection list is not in the new user folder yet
                    form.Close();
                }
            }, Settings.Check);

            Assert.Equal(newRoot, Settings.GetZenneliaRootPathLm());
            Assert.Equal(Path.Combine(newRoot, "User"), Settings.GetZenneliaUserPathCu());
            Assert.True(Directory.Exists(Path.Combine(newRoot, "FBData")));
            // Nothing may be created at the old root while it is replaced.
            Assert.False(Directory.Exists(oldRoot));
        }

        public void Dispose()
        {
            // The restores run before the root is deleted, because the kept connection list lies
            // in _root.
            _restore.ForEach(r => r.Dispose());
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// The release of the download stand-in unpacked into the install folder.
        /// </summary>
        private void Unpack()
        {
            // The zip lies inside _root, so Dispose removes it.
            string zip = Path.Combine(_root, Release + ".zip");
            Directory.CreateDirectory(_root);
            using (var client = new WebClient())
            {
                client.DownloadFile(Server + "Release/Zennelia_German/" + Release + ".zip", zip);
            }

            // ExtractToDirectory throws on existing files, so Unpack may run only once per test.
            ZipFile.ExtractToDirectory(zip, ReleaseFolder);
            // This is data/FBData under the RootPath that Installed and InstalledHere set.
            Directory.CreateDirectory(Path.Combine(_root, "data", "FBData"));

            // A new user's connection list is copied from the machine-wide one, whose database
            // folder may be another run's; without it the program makes one in <root>\FBData.
            string connections = Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), Settings.FileNameConnectionlistXML);
            if (File.Exists(connections))
            {
                // The list is moved, not copied. It is kept beside the zip in _root and copied
                // back with overwrite on Dispose.
                File.Move(connections, zip + ".xml");
                _restore.Add(new Restore(() => File.Copy(zip + ".xml", connections, true)));
            }
        }

        /// <summary>
        /// The active release in the registry of the process runs.
        /// </summary>
        private void Installed(params (string Name, string Value)[] settings)
        {
            Unpack();
            // Write replaces the whole file, so these three are the only values in the machine
            // directories key.
            Write(Path.Combine(_root, "machine/LocalMachine", Company, "globals/directories"),
                  ("InstallPath", Path.Combine(_root, "inst")), ("current", Release), ("RootPath", Path.Combine(_root, "data")));
            // AlternateServer is always added after the given settings.
            Write(Path.Combine(_root, ".mono/registry/CurrentUser", Company, "globals/settings"), settings.Concat(new[] { ("AlternateServer", Server) }).ToArray());
        }

        /// <summary>
        /// The active release in this process's registry; the values come back on Dispose.
        /// </summary>
        private void InstalledHere()
        {
            // The snapshots are taken before anything is changed, so Dispose puts back the
            // machine's own values.
            _restore.Add(new RegistrySnapshot(RegistryHive.LocalMachine, Constants.KeyZenneliaDirectories, "InstallPath", "RootPath", "BasePath", "current", "currentx86"));
            _restore.Add(new RegistrySnapshot(RegistryHive.LocalMachine, Constants.KeyZenneliaManagement, "RegisterFailed"));
            _restore.Add(new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaDirectories, "UserPath", "TmpPath", "BasePath"));
            _restore.Add(new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "AlternateServer", "LanguageShell", "LanguageOut",
                                              "LanguageAdmin", "InstallDcFoundation", "InstallDcSoil"));
            _restore.Add(new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaManagement, "PatchStatus", "ReleaseStatus", "FSOStatus",
                                              "PatchPending", "ReleasePending", "FSOPending", "FSORequired", "DCFoundationStatus", "DCSoilStatus"));
            Unpack();
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "InstallPath", RegistryHive.LocalMachine, Path.Combine(_root, "inst"));
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "RootPath", RegistryHive.LocalMachine, Path.Combine(_root, "data"));
            Functions.SetRegValue(Constants.KeyZenneliaDirectories, "current", RegistryHive.LocalMachine, Release);
            Functions.SetZenneliaCuSettings("AlternateServer", Server);
            Functions.SetZenneliaCuDirectories(Constants.RegItemUserPath, Path.Combine(_root, "data", "User"));
            Functions.SetZenneliaCuDirectories(Constants.RegItemTempPath, Path.Combine(_root, "data", "Tmp"));
            // Mono writes a changed key to disk 3 s later; the admin program started next reads the disk.
            Registry.LocalMachine.OpenSubKey(Constants.KeyZenneliaDirectories).Flush();
            Registry.CurrentUser.OpenSubKey(Constants.KeyZenneliaSettings).Flush();
            Registry.CurrentUser.OpenSubKey(Constants.KeyZenneliaDirectories).Flush();
        }

        /// <summary>
        /// Runs a modal job on this thread while a timer hands each open form to the given action.
        /// </summary>
        private static void Closing(Action<Form> onForm, Action job)
        {
            // This is the WinForms timer. It ticks only while this thread pumps messages, as the
            // modal dialogs of the job do. A job that never pumps never reaches onForm.
            using (var timer = new Timer { Interval = 500 })
            {
                // This copies OpenForms because onForm may close forms, which would change the
                // collection during enumeration.
                timer.Tick += (sender, args) => Application.OpenForms.Cast<Form>().ToList().ForEach(onForm);
                timer.Start();
                job();
            }
        }

        private Process Start(string arguments)
        {
            // SelvoTor.exe lies beside the test assembly. CodeBase is a URI, and LocalPath turns
            // it into a file path.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "SelvoTor.exe") + "\" " + arguments)
                        {
                            UseShellExecute = false,
                            WorkingDirectory = _root
                        };
            // HOME places the user store under _root/.mono/registry, and MONO_REGISTRY_PATH places
            // the machine store under _root/machine. MONO_IOMAP=all lets the program's
            // Windows-style paths resolve.
            start.EnvironmentVariables["HOME"] = _root;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_root, "machine");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(start);
        }

        private int Run(string arguments)
        {
            using (Process selvotor = Start(arguments))
            {
                // On timeout the process is killed before the assertion fails, so none is left
                // running.
                bool exited = selvotor.WaitForExit(90000);
                if (!exited)
                {
                    Stop(selvotor);
                }

                Assert.True(exited);
                return selvotor.ExitCode;
            }
        }

        private static void Stop(Process process)
        {
            process.Kill();
            // The result is ignored. Up to 5 s is only given for the kill to take effect.
            process.WaitForExit(5000);
        }

        /// <summary>
        /// Starts SelvoTor and waits up to 60 s for a shown window whose title starts with the text.
        /// </summary>
        private bool Shows(string arguments, string window)
        {
            using (Process selvotor = Start(arguments))
            {
                bool shown = false;
                // Polls every 500 ms for up to 60 s and stops early once the window shows or the
                // process ends.
                for (Stopwatch watch = Stopwatch.StartNew(); !shown && !selvotor.HasExited && watch.Elapsed.TotalSeconds < 60;)
                {
                    System.Threading.Thread.Sleep(500);
                    // Prefix match: a title such as "ZENNELIA SelvoTor - R-2024-2" also matches
                    // when more text follows.
                    shown = X11.ShownWindows().Any(name => name.StartsWith(window));
                }

                // A program that shows its window keeps running, so it is ended here.
                if (!selvotor.HasExited)
                {
                    Stop(selvotor);
                }

                return shown;
            }
        }

        /// <summary>
        /// A machine without a system licence: an installed one is put aside and comes back on
        /// Dispose, the one a run writes goes.
        /// </summary>
        private sealed class NoLicence : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the licence is read before it
            /// is deleted.
            /// </summary>
            private readonly string _file = LicenseFunctions.SystemLicenseFilename();
            private readonly byte[] _kept = LicenseFunctions.ZenneliaSystemLicenseExists() ? File.ReadAllBytes(LicenseFunctions.SystemLicenseFilename()) : null;

            public NoLicence()
            {
                File.Delete(_file);
            }

            public void Dispose()
            {
                // The licence a run wrote is removed first, then the kept one is written back.
                File.Delete(_file);
                if (_kept != null)
                {
                    File.WriteAllBytes(_file, _kept);
                }
            }
        }

        /// <summary>
        /// The titles of the shown windows of the X display, as a user sees them.
        /// </summary>
        private static class X11
        {
            private const string Lib = "libX11.so.6";
            /// <summary>
            /// The static field keeps the delegate alive. The function pointer given to Xlib does
            /// not keep it from collection.
            /// </summary>
            private static readonly ErrorHandler Ignore = (display, error) => 0;

            private delegate int ErrorHandler(IntPtr display, IntPtr error);

            public static List<string> ShownWindows()
            {
                var names = new List<string>();
                // A null name opens the display named by DISPLAY.
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                // a window closed meanwhile must not end this process (Xlib's default handler)
                IntPtr handler = XSetErrorHandler(Marshal.GetFunctionPointerForDelegate(Ignore));
                try
                {
                    Collect(display, XDefaultRootWindow(display), names);
                }
                finally
                {
                    XCloseDisplay(display);
                    // The previous handler is put back after the display is closed.
                    XSetErrorHandler(handler);
                }

                return names;
            }

            private static void Collect(IntPtr display, IntPtr window, List<string> names)
            {
                // On failure nothing was allocated, so there is nothing to free.
                if (XQueryTree(display, window, out _, out _, out IntPtr children, out int count) == 0)
                {
                    return;
                }

                // The buffer leaves room for XWindowAttributes, which Xlib fills in.
                var attributes = new byte[256];
                for (int i = 0; i < count; i++)
                {
                    // The children are an array of window IDs, each the size of a pointer on LP64.
                    IntPtr child = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                    // map_state of XWindowAttributes (LP64) is at byte 92; 2 is IsViewable
                    if (XGetWindowAttributes(display, child, attributes) != 0 && BitConverter.ToInt32(attributes, 92) == 2)
                    {
                        if (XFetchName(display, child, out IntPtr name) != 0 && name != IntPtr.Zero)
                        {
                            names.Add(Marshal.PtrToStringAnsi(name));
                            XFree(name);
                        }

                        // Only viewable windows are descended into. Children of unmapped windows
                        // are skipped.
                        Collect(display, child, names);
                    }
                }

                XFree(children);
            }

            [DllImport(Lib)]
            private static extern IntPtr XOpenDisplay(IntPtr name);

            [DllImport(Lib)]
            private static extern int XCloseDisplay(IntPtr display);

            [DllImport(Lib)]
            private static extern IntPtr XSetErrorHandler(IntPtr handler);

            [DllImport(Lib)]
            private static extern IntPtr XDefaultRootWindow(IntPtr display);

            [DllImport(Lib)]
            private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

            [DllImport(Lib)]
            private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, byte[] attributes);

            [DllImport(Lib)]
            private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

            [DllImport(Lib)]
            private static extern int XFree(IntPtr data);
        }

        /// <summary>
        /// Wraps an undo action as IDisposable so it can sit in _restore beside the registry
        /// snapshots.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action _undo;

            public Restore(Action undo)
            {
                _undo = undo;
            }

            public void Dispose()
            {
                _undo();
            }
        }
    }
}
