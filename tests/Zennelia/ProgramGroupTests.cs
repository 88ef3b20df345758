using System.Drawing;
using System.IO;
using Xunit;
using Zennelia.Common;

namespace Zennelia.Tests
{
    public class ProgramGroupTests
    {
        /// <summary>
        /// Makes an active release R-2024-1 with the given catalogue and returns its folder.
        /// </summary>
        internal static string MakeRelease(TestFolders folders, string catalogue)
        {
            var release = folders.Sub("R-2024-1");
            // The catalogue is the release's Programs.xml.
            File.WriteAllText(Path.Combine(release, "Programs.xml"), catalogue);
            folders.SetDirectory("InstallPath", folders.Root);
            // Makes the release active by pointing current at its folder.
            folders.SetDirectory("current", "R-2024-1");
            return release;
        }

        [Fact]
        public void RelationsFromTheCatalogueReachProgramsAndGroups()
        {
            using (var folders = new TestFolders())
            {
                var release = MakeRelease(folders,
                    "<Programs>" +
                    "<Program Key='10' Name='Beam' Version='24/1' Exe='beam.exe' />" +
                    "<Program Key='11' Name='Beam Pro' Version='24/2' Exe='beampro.exe' Type='DC'>" +
                    "<Relation Key='10' OverrideDefault='true' /></Program>" +
                    "</Programs>");
                // Only program 10 gets an executable, so a group holding just 11 has no existing
                // program.
                File.WriteAllText(Path.Combine(release, "beam.exe"), "");

                var list = ProgramList.Instance;
                Assert.IsType<DCProgram>(list[11]);
                // Version '24/2' gives year 2024 and revision 2.
                Assert.Equal(2024, list[11].Year);
                Assert.Equal(2, list[11].Revision);
                Assert.Equal(new[] { 10 }, list[11].CompatibleProgs);
                // The relation on 11 also makes 11 an alternative of 10, and with OverrideDefault,
                // 10's default.
                Assert.Equal(new[] { 11 }, list[10].AlternativeProgs);
                Assert.Equal(11, list[10].DefaultKey);
                // The name lookup ignores case.
                Assert.Same(list[11], list.FromName("beam pro"));

                var group = new PrgGroup(1, "Holzbau", null, Color.Brown);
                group.AddProgram(list[11]);
                Assert.False(group.HasExistProgramms);
                group.AddProgram(list[10]);
                Assert.True(group.HasExistProgramms);
                Assert.False(group.HasLicensedProgramms);
                group.RemoveProgram(list[10]);
                Assert.False(group.ContainsProgramWithKey(10));
            }
        }

        [Fact]
        public void RelationsToProgramsNotInTheCatalogueAreSkipped()
        {
            using (var folders = new TestFolders())
            {
                MakeRelease(folders, "<Programs><Program Key='10' Name='Beam' Version='24/1'><Relation Key='77' OverrideDefault='true' /></Program></Programs>");

                var list = ProgramList.Instance;
                // The relation stays in CompatibleProgs, but 77 gets no entry and 10 keeps its own
                // key as default.
                Assert.Equal(new[] { 77 }, list[10].CompatibleProgs);
                Assert.Null(list[77]);
                Assert.Equal(10, list[10].DefaultKey);
            }
        }
    }
}
