using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Admin;
using SelroVo.Enums;
using SelroVo.IO;
using SelroVo.Models;
using Xunit;

namespace Zennelia.Tests.Admin
{
    public class AdminCommandsTests
    {
        /// <summary>
        /// All registry values of this test live under this key, so the finally block can remove
        /// the whole tree at once.
        /// </summary>
        private const string TestKey = @"Software\Valsatec + Beldevan GmbH\Tests";

        [Fact]
        public void SavedActionlistIsCarriedOutByTheAdminCommandsWithItsAdminActionsOnly()
        {
            // A fresh value per run, so a value left behind by an earlier run cannot make the
            // assertion pass.
            string value = Guid.NewGuid().ToString("N");
            using (var folders = new TestFolders())
            {
                try
                {
                    var actions = new List<InstallAction>
                    {
                        new InstallAction(TestKey + "%AdminValue%" + value, ActionType.SetHklm, true, true, 0, false),
                        // not an admin action: the admin program leaves it to the user's run
                        new InstallAction(TestKey + "%UserValue%" + value, ActionType.SetHklm, false, true, 0, false)
                    };
                    // The admin run gets the actions only through this file, passed with
                    // -actionlist.
                    string file = Commands.SaveActionlistForAdmin(actions);

                    int result = Commands.ExecuteCommandLineArgs(new[]
                    {
                        "-release", "R-2099-1", "-folder", folders.Sub("R-2099-1"),
                        "-releasesideinstallation", "R-2099-1-x86", "-foldersideinstallation", folders.Sub("R-2099-1-x86"),
                        "-actionlist", file
                    });

                    Assert.Equal((int)AdminCommandResult.Successful, result);
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TestKey))
                    {
                        Assert.Equal(value, key?.GetValue("AdminValue"));
                        // Both actions write under the same key with the same type and differ only
                        // in the third argument, so a missing UserValue shows the admin filter and
                        // nothing else.
                        Assert.Null(key?.GetValue("UserValue"));
                    }
                }
                finally
                {
                    Registry.LocalMachine.DeleteSubKeyTree(TestKey, false);
                    // IsAdmin is static; it is reset so the state does not carry over into the
                    // tests that follow.
                    Commands.IsAdmin = false;
                }
            }
        }

        [Fact]
        public void LayoutFolderIsSavedToTheMachineThroughTheAdminProgram()
        {
            const string keyDirectories = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
            using (var folders = new TestFolders())
            using (RegistryKey user = Registry.CurrentUser.CreateSubKey(keyDirectories))
            {
                folders.SetDirectory("InstallPath", folders.Root);
                folders.SetDirectory("current", "R-2099-1");
                folders.SetDirectory("BasePath", "");
                folders.Sub("R-2099-1");
                string layout = folders.Sub("Layouts");
                // The user's own BasePath is kept here and put back in the finally block, or
                // deleted if there was none.
                object saved = user.GetValue("BasePath");
                user.SetValue("BasePath", layout);
                try
                {
                    // The assertion reads BasePath back from the same key path under HKLM.
                    Commands.SaveLayoutToHKLM();

                    using (RegistryKey machine = Registry.LocalMachine.OpenSubKey(keyDirectories))
                    {
                        Assert.Equal(layout, machine.GetValue("BasePath"));
                    }
                }
                finally
                {
                    if (saved == null) { user.DeleteValue("BasePath", false); }
                    else { user.SetValue("BasePath", saved); }
                }
            }
        }

        [Fact]
        public void CopyOfAReleaseTheInstallationCacheDoesNotHoldGivesUnsuccessfulAndCreatesNothing()
        {
            // A unique release name, so the installation cache cannot already hold it.
            string release = "R-2099-" + Guid.NewGuid().ToString("N");
            using (var folders = new TestFolders())
            {
                string target = Path.Combine(folders.Root, release);
                Assert.Equal((int)AdminCommandResult.Unsuccessful,
                             Commands.ExecuteCommandLineArgs(new[] { "-release", release, "-folder", target, "-copy" }));
                Commands.IsAdmin = false;
                // A failed copy must create neither the target folder nor a folder in the cache.
                Assert.False(Directory.Exists(target));
                Assert.False(Directory.Exists(Path.Combine(Directories.GetInstallationCacheFolder(), release)));
            }
        }

        [Fact]
        public void UnknownSwitchGivesUnsuccessful()
        {
            Assert.Equal((int)AdminCommandResult.Unsuccessful, Commands.ExecuteCommandLineArgs(new[] { "-nosuchswitch" }));
            Commands.IsAdmin = false;
        }

        [Fact]
        public void MissingActionlistGivesUnsuccessful()
        {
            Assert.Equal((int)AdminCommandResult.Unsuccessful,
                         Commands.ExecuteCommandLineArgs(new[] { "-actionlist", "/nonexistent/actionlist.txt" }));
            Commands.IsAdmin = false;
        }
    }
}
