using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;
using Zennelia.Licensing;
using Zennelia.Security;

namespace Zennelia.Tests.Licensing
{
    /// <summary>
    /// All test classes in the "Licensing" collection share one fixture instance and never run in
    /// parallel. They change the same files and registry values.
    /// </summary>
    [CollectionDefinition("Licensing")]
    public class LicensingCollection : ICollectionFixture<LicensingFixture>
    {
    }

    /// <summary>
    /// Points the licensing at the refusing stand-ins (stubs/licence-server), gives it a program
    /// catalogue (program 9001, option 9101) and restores the machine's licence state afterwards.
    /// </summary>
    public class LicensingFixture : IDisposable
    {
        /// <summary>
        /// Both keys must match the Programs.xml that the constructor writes.
        /// </summary>
        internal const int ProgramKey = 9001;
        internal const int OptionKey = 9101;
        private const string KeyDirectories = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
        private const string KeySettings = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";

        private readonly List<Action> _restore = new List<Action>();
        // A new folder each run: the program list is read again only when the release path changes.
        private readonly string _installPath = Path.Combine(Path.GetTempPath(), "zennelia-licensing-tests-" + Guid.NewGuid().ToString("N"));

        public LicensingFixture()
        {
            // Fail fast: without the licence server on port 8734 every test would only time out.
            // Allow 3 s to connect.
            using (var client = new TcpClient())
            {
                if (!client.ConnectAsync("127.0.0.1", 8734).Wait(3000))
                {
                    throw new InvalidOperationException("The licence stand-in does not run: bash stubs/licence-server/start.sh");
                }
            }
            // Every Keep call comes before the writes below, so the restore actions capture the
            // machine's own state.
            KeepFile(LicenseData.SystemLicenseFile);
            KeepFile(Zennelia.Environment.GetLicenceServerFile());
            KeepFolder(LicenseChecker.DemoFilesPath);
            KeepValue(Registry.LocalMachine, KeyDirectories, "InstallPath", _installPath);
            KeepValue(Registry.LocalMachine, KeyDirectories, "current", "R-Test");
            KeepValue(Registry.CurrentUser, KeySettings, "LocalLicenceServer", "127.0.0.1");

            // This overwrites the server list only after KeepFile saved the original.
            File.WriteAllLines(Zennelia.Environment.GetLicenceServerFile(), new[] { "localhost,1", "localhost,1" });
            Directory.CreateDirectory(Path.Combine(_installPath, "R-Test"));
            File.WriteAllText(Path.Combine(_installPath, "R-Test", "Programs.xml"),
                "<Programs><Program Key=\"9001\" Name=\"TestPrg\" Version=\"24/1\" /><Option Key=\"9101\" Name=\"TestOption\" /></Programs>");
        }

        /// <summary>
        /// No licence file and no demo state.
        /// </summary>
        internal static void NoLicence()
        {
            // File.Delete accepts a missing file. Its folder exists because KeepFile created it.
            File.Delete(LicenseData.SystemLicenseFile);
            if (Directory.Exists(LicenseChecker.DemoFilesPath))
            {
                Directory.Delete(LicenseChecker.DemoFilesPath, true);
            }
            LicenceVerifier.AdditionalKeysToRelease?.Clear();
        }

        /// <summary>
        /// The demo licence, as the installation writes it when no licence exists.
        /// </summary>
        internal static void DemoLicence()
        {
            NoLicence();
            var licence = new LicenseData { ClientNumber = 13185, ClientName = "Demo", IsDemo = true };
            // The demo licence is encrypted with the key taken from the same LicenseData.
            licence.WriteToCrypted(LicenseData.SystemLicenseFile, licence.GetKey());
        }

        public void Dispose()
        {
            // The test files are removed first, so the restores below start from an empty place.
            NoLicence();
            // Undo in reverse order of keeping, the last kept first.
            _restore.Reverse();
            _restore.ForEach(c => c());
            // The install folder goes last. Its registry value was restored above.
            Directory.Delete(_installPath, true);
        }

        private void KeepFile(string path)
        {
            // Null records that the file did not exist, so restore deletes it instead of writing
            // it.
            var content = File.Exists(path) ? File.ReadAllBytes(path) : null;
            // Creates the folder so that later writes and deletes of the file cannot fail on a
            // missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _restore.Add(() =>
            {
                if (content != null) { File.WriteAllBytes(path, content); } else { File.Delete(path); }
            });
        }

        private void KeepFolder(string path)
        {
            // The folder is moved aside, not copied. Restore deletes whatever the tests left and
            // then moves the original back.
            var kept = path + ".kept-by-tests";
            if (Directory.Exists(path))
            {
                Directory.Move(path, kept);
            }
            _restore.Add(() =>
            {
                if (Directory.Exists(path)) { Directory.Delete(path, true); }
                if (Directory.Exists(kept)) { Directory.Move(kept, path); }
            });
        }

        private void KeepValue(RegistryKey hive, string keyPath, string name, string value)
        {
            using (var key = hive.CreateSubKey(keyPath))
            {
                // Null means the value was absent. Restore then deletes it, without throwing if it
                // is already gone.
                var old = key.GetValue(name);
                key.SetValue(name, value);
                _restore.Add(() =>
                {
                    using (var k = hive.CreateSubKey(keyPath))
                    {
                        if (old != null) { k.SetValue(name, old); } else { k.DeleteValue(name, false); }
                    }
                });
            }
        }
    }
}
