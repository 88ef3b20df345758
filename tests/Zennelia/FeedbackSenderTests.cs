using System.IO;
using Xunit;
using Zennelia.Common;

namespace Zennelia.Tests
{
    public class FeedbackSenderTests
    {
        [Fact]
        public void StartsTheFeedbackToolOfTheReleaseWithPidAndKey()
        {
            using (var folders = new TestFolders())
            {
                var release = ProgramGroupTests.MakeRelease(folders, "<Programs><Program Key='42' Name='Beam' Version='24/1' /></Programs>");
                // Test input: a script in the tool's place that records its arguments.
                var tool = Path.Combine(release, "FL.CustomerFeedback.exe");
                var record = Path.Combine(folders.Root, "args.txt");
                // A shell script under the tool's file name, so this test needs a Unix shell.
                File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > '" + record + "'\n");
                System.Diagnostics.Process.Start("chmod", "+x '" + tool + "'").WaitForExit();

                // The program is looked up by name in the release catalogue.
                FeedbackSender.SendFeedback("Beam");

                // The arguments are this process's id, then the program key from the catalogue.
                Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id + " 42", File.ReadAllText(record).Trim());
            }
        }

        [Fact]
        public void UnknownProgramNameFails()
        {
            using (var folders = new TestFolders())
            {
                ProgramGroupTests.MakeRelease(folders, "<Programs><Program Key='42' Name='Beam' Version='24/1' /></Programs>");

                // A name missing from the catalogue throws rather than starting the tool.
                Assert.Throws<OperationFailedException>(() => FeedbackSender.SendFeedback("Truss"));
            }
        }
    }
}
