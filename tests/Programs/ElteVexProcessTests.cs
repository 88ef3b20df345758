/*
 * Starts ElteVex.exe under mono with command-line arguments and compares the process exit code
 * with AdminCommandResult values. Run waits up to 30 seconds, kills a process that is still
 * running and then fails the test.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SelroVo;
using SelroVo.Admin;
using SelroVo.Enums;
using SelroVo.Models;
using Xunit;

namespace Zennelia.Tests.Programs
{
    /// <summary>
    /// ElteVex.exe as its callers start it: the process exit code is the AdminCommandResult.
    /// </summary>
    public class ElteVexProcessTests
    {
        [Fact]
        public void ExitCodeIsTheCommandResult()
        {
            string file = Path.GetTempFileName();
            // The path is quoted so that a space in the temp path stays in one argument, and
            // success must also remove the file.
            Assert.Equal((int)AdminCommandResult.Successful, Run("-deletefile \"" + file + "\""));
            Assert.False(File.Exists(file));
            // No arguments give NotExecuted rather than Successful.
            Assert.Equal((int)AdminCommandResult.NotExecuted, Run(""));
        }

        [Fact]
        public void ActionlistEndsWithoutPatchesAndWithARegistryEntryThatHasNoValue()
        {
            using (var folders = new TestFolders())
            {
                // The SetHklm entry's path ends in %NoValue and the PatchCheck entry has an empty
                // path; ElteVex must still report Successful for the release folder.
                string file = Commands.SaveActionlistForAdmin(new List<InstallAction>
                {
                    new InstallAction(@"Software\Valsatec + Beldevan GmbH\Tests%NoValue", ActionType.SetHklm, true, true, 0, false),
                    new InstallAction(string.Empty, ActionType.PatchCheck, true, true, 1, false)
                });
                Assert.Equal((int)AdminCommandResult.Successful,
                    Run("-release R-2099-1 -folder \"" + folders.Sub("R-2099-1") + "\" -actionlist \"" + file + "\""));
            }
        }

        private static int Run(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(UpdateCheckerTests.Bin, "ElteVex.exe") + "\" " + arguments)
                                                   { UseShellExecute = false }))
            {
                // Kill comes before Assert.True, so a hung process is ended before the assertion
                // fails the test.
                bool exited = process.WaitForExit(30000);
                if (!exited) process.Kill();
                Assert.True(exited);
                return process.ExitCode;
            }
        }
    }
}
