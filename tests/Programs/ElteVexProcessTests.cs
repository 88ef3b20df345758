using System.Diagnostics;
using System.IO;
using SelroVo.Enums;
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
            // GetTempFileName creates the empty file, so it exists before the run and the check
            // afterwards proves the deletion.
            string file = Path.GetTempFileName();
            Assert.Equal((int)AdminCommandResult.Successful, Run("-deletefile \"" + file + "\""));
            Assert.False(File.Exists(file));
            // No arguments must report NotExecuted.
            Assert.Equal((int)AdminCommandResult.NotExecuted, Run(""));
        }

        private static int Run(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(UpdateCheckerTests.Bin, "ElteVex.exe") + "\" " + arguments)
                                                   { UseShellExecute = false }))
            {
                // Bounded wait. Reading ExitCode of a process that is still running would throw.
                Assert.True(process.WaitForExit(30000));
                return process.ExitCode;
            }
        }
    }
}
