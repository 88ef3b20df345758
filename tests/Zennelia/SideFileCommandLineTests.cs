using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zennelia.Common;
using Zennelia.Types.Programs.Enumerations;

namespace Zennelia.Tests
{
    public class SideFileCommandLineTests
    {
        [Fact]
        public void ExistingSideFilesAreAppendedAsIncludeSwitch()
        {
            using (var folders = new TestFolders())
            {
                File.WriteAllText(Path.Combine(folders.Root, "0.loadcomp"), "");
                File.WriteAllText(Path.Combine(folders.Root, "0.remarks.xml"), "");
                var startInfo = new ProcessStartInfo("beam.exe", "pos.xml");

                // UserMat has no file in the folder, so only the two existing side files follow
                // the folder in the expected switch, joined by semicolons.
                startInfo.IncludeFiles(folders.Root, PositionSideFiles.LoadComp | PositionSideFiles.UserMat | PositionSideFiles.Remarks);

                Assert.Equal("pos.xml /i \"" + folders.Root + ";0.loadcomp;0.remarks.xml\"", startInfo.Arguments);
            }
        }

        [Fact]
        public void NoSideFileLeavesArgumentsAndCombinedFlagsHaveNoName()
        {
            using (var folders = new TestFolders())
            {
                var startInfo = new ProcessStartInfo("beam.exe", "pos.xml");
                // With no matching file the arguments stay exactly as passed, with no empty "/i"
                // switch added.
                startInfo.IncludeFiles(folders.Root, PositionSideFiles.OutCtrl);
                Assert.Equal("pos.xml", startInfo.Arguments);
                // GetFileName maps only a single flag to a name; a combination throws
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => (PositionSideFiles.LoadComp | PositionSideFiles.OutCtrl).GetFileName());
            }
        }
    }
}
