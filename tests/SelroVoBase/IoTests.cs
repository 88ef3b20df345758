using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using SelroVo;
using SelroVo.IO;
using SelroVo.Registry;
using Xunit;

namespace Zennelia.Tests.SelroVoBase
{
    public class IoTests
    {
        [Fact]
        public void InstalledReleaseFolderIsEmptyWithoutAnActiveRelease()
        {
            // Both LocalMachine values are put back afterwards.
            using (new RegistrySnapshot(RegistryHive.LocalMachine, Constants.KeyZenneliaDirectories, "InstallPath", "current"))
            {
                string installPath = HelperTests.NewFolder();
                try
                {
                    Functions.SetRegValue(Constants.KeyZenneliaDirectories, "InstallPath", RegistryHive.LocalMachine, installPath);
                    Functions.SetRegValue(Constants.KeyZenneliaDirectories, "current", RegistryHive.LocalMachine, "R-2024-1");
                    // InstallPath joined with the current release name.
                    Assert.Equal(Path.Combine(installPath, "R-2024-1"), Directories.GetInstalledReleaseFolder());

                    Functions.DeleteEntryLM(Constants.KeyZenneliaDirectories, "current");
                    // Without "current" the result is empty, not InstallPath.
                    Assert.Equal(string.Empty, Directories.GetInstalledReleaseFolder());
                }
                finally
                {
                    Directory.Delete(installPath, true);
                }
            }
        }

        [Fact]
        public void UserDefaultsPutUserAndTempBelowTheRootAndSetAllLanguages()
        {
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaDirectories, "BasePath", "UserPath", "TmpPath"))
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "LanguageShell", "LanguageOut", "LanguageAdmin"))
            {
                string root = HelperTests.NewFolder();
                try
                {
                    // User and Tmp go below the root, the Layouts folder is created, and the
                    // language is written to every language setting.
                    Directories.SetUserDefaults(root, Path.Combine(root, "Layouts"), 1033);

                    Assert.Equal(Path.Combine(root, "User"), Functions.GetZenneliaCuDirectories("UserPath"));
                    Assert.Equal(Path.Combine(root, "Tmp"), Directories.GetTempPath());
                    Assert.True(Directory.Exists(Path.Combine(root, "Layouts")));
                    Assert.Equal(1033, Functions.GetZenneliaCuSettingsInt("LanguageOut"));
                    Assert.Equal(1033, Functions.GetZenneliaCuSettingsInt("LanguageAdmin"));

                    // A fourth argument replaces the default UserPath.
                    Directories.SetUserDefaults(root, root, 1031, Path.Combine(root, "Other"), "");
                    Assert.Equal(Path.Combine(root, "Other"), Functions.GetZenneliaCuDirectories("UserPath"));
                }
                finally
                {
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public void ReleaseIsCopiedFromTheCacheWithOrWithoutItsDataOrOnlyItsHelp()
        {
            // A unique name keeps this cache folder apart from real releases; it is deleted in
            // finally.
            string release = "R-Test-" + Guid.NewGuid().ToString("N");
            string cache = Directories.GetInstallationCacheFolder(release);
            string target = HelperTests.NewFolder();
            try
            {
                foreach (string folder in new[] { "Hilfe_DEU", "Hilfe_ENG", "ZenneliaData", "bin" })
                {
                    Directory.CreateDirectory(Path.Combine(cache, folder));
                    File.WriteAllText(Path.Combine(cache, folder, "f.txt"), folder);
                }
                File.WriteAllText(Path.Combine(cache, "FCC.exe"), "exe");

                // Only the help folders are copied.
                Copy(release, target, false, true);
                Assert.Equal(new[] { "Hilfe_DEU", "Hilfe_ENG" }, Names(target));

                Copy(release, target, true, false);
                // Everything but ZenneliaData; ordinal sorting puts upper case names before "bin".
                Assert.Equal(new[] { "FCC.exe", "Hilfe_DEU", "Hilfe_ENG", "bin" }, Names(target));
                Assert.Equal("bin", File.ReadAllText(Path.Combine(target, "bin", "f.txt")));

                Copy(release, target, false, false);
                Assert.Contains("ZenneliaData", Names(target));
            }
            finally
            {
                Directories.DeleteDirectory(cache);
                Directory.Delete(target, true);
            }
        }

        [Fact]
        public void DeletingAMissingFileSucceedsAndCopyCreatesTheTargetFolder()
        {
            string folder = HelperTests.NewFolder();
            try
            {
                string source = Path.Combine(folder, "a.txt");
                File.WriteAllText(source, "a");

                // Missing target folders are created.
                Assert.True(Files.CopyFile(source, Path.Combine(folder, "x", "y", "a.txt")));
                // A missing file counts as deleted; copying a missing one fails.
                Assert.True(Files.DeleteFile(Path.Combine(folder, "missing.txt")));
                Assert.False(Files.CopyFile(Path.Combine(folder, "missing.txt"), Path.Combine(folder, "b.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static void Copy(string release, string target, bool doNotCopyZenneliaData, bool copyOnlyHelpFiles)
        {
            // The target is emptied first, so each check sees only that copy.
            foreach (string entry in Directory.GetFileSystemEntries(target))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }

            using (ManualResetEvent completed = new ManualResetEvent(false))
            {
                // Completion comes through the callback, awaited for up to 10 s.
                new MoveFolder(release, target, null, () => completed.Set(), doNotCopyZenneliaData, copyOnlyHelpFiles).DoCopy(false);
                Assert.True(completed.WaitOne(10000));
            }
        }

        private static string[] Names(string folder)
        {
            return Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
