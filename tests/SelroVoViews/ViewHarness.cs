using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Registry;
using Xunit;
using Zennelia.Tests.SelroVoBase;

namespace Zennelia.Tests.SelroVoViews
{
    // Drives a view as a user does: shows it, calls its handlers, answers its dialogs, waits for the effect.
    internal static class Ui
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public static Form Host(Control view)
        {
            var form = new Form { Width = 900, Height = 600 };
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Show();
            Application.DoEvents();
            return form;
        }

        // an event handler (sender null) or, with arguments, any method
        public static object Call(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, Private).Invoke(owner, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);

        public static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, Private).GetValue(owner);

        // While the result lives, the topmost modal dialog goes to answer every 200 ms; one it opens goes there too.
        public static IDisposable Answer(Action<Form> answer)
        {
            var busy = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog != null && busy.Add(dialog))
                {
                    answer(dialog);
                    busy.Remove(dialog);
                }
            };
            return timer;
        }

        public static void Until(Func<bool> done)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); !done(); Thread.Sleep(20))
            {
                Assert.True(watch.Elapsed.TotalSeconds < 60, "timed out");
                Application.DoEvents();
            }
        }
    }

    // R-2024-2 installed in a temp folder (HKLM InstallPath, current, RootPath) with the user's folders
    // (HKCU), downloads from the stand-in; no system licence, no Connections.XML or release files in
    // the cache. All put back on Dispose.
    internal sealed class ViewState : IDisposable
    {
        public const string Release = "R-2024-2";
        private readonly TestFolders _folders = new TestFolders();
        private readonly IDisposable[] _restore =
        {
            new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaDirectories, "UserPath", "TmpPath", "BasePath"),
            new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "AlternateServer")
        };
        private readonly string _licence = SelroVo.LicenseFunctions.SystemLicenseFilename();
        private readonly string _cachedList = Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), "Connections.XML");

        public ViewState()
        {
            _folders.SetDirectory("InstallPath", Root);
            _folders.SetDirectory("current", Release);
            _folders.SetDirectory("RootPath", Root);
            File.WriteAllText(Path.Combine(_folders.Sub(Release), Constants.LabelFileInstallation), Release);
            foreach (string folder in new[] { "UserPath", "TmpPath", "BasePath" })
            {
                Functions.SetRegValue(Constants.KeyZenneliaDirectories, folder, RegistryHive.CurrentUser, _folders.Sub(folder));
            }

            Functions.SetZenneliaCuSettings("AlternateServer", "http://127.0.0.1:8090/");
            foreach (string file in new[] { _licence, _cachedList }.Where(File.Exists))
            {
                File.Move(file, Aside(file));
            }

            SelroVo.IO.Directories.DeleteDirectory(ReleaseCache);
        }

        public string Root => _folders.Root;

        public string ReleaseFolder => Path.Combine(Root, Release);

        public string Sub(string name) => _folders.Sub(name);

        private static string ReleaseCache => Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), Release);

        public void Dispose()
        {
            Array.ForEach(_restore, r => r.Dispose());
            foreach (string file in new[] { _licence, _cachedList })
            {
                File.Delete(file);
                if (File.Exists(Aside(file)))
                {
                    File.Move(Aside(file), file);
                }
            }

            SelroVo.IO.Directories.DeleteDirectory(ReleaseCache);
            _folders.Dispose();
        }

        // outside the cache, which a test clears
        private string Aside(string file) => Path.Combine(Root, Path.GetFileName(file));
    }
}
