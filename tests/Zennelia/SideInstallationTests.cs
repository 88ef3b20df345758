using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Zennelia.Tests
{
    public class SideInstallationTests
    {
        [Fact]
        public void AddRemoveAndUninstallRulesAreKeptInTheInstallFolder()
        {
            using (var folders = new TestFolders())
            {
                // Pointing InstallPath at the temporary folder makes InstallationConfiguration.xml
                // land there instead of in a real installation.
                folders.SetDirectory("InstallPath", folders.Root);

                SideInstallation.AddSideInstallation("R-2024-1", "R-2023-2");
                // This repeats the call above in lower case; the single name expected below shows
                // names match regardless of case and are not added twice.
                SideInstallation.AddSideInstallation("r-2024-1", "R-2023-2".ToLower());
                SideInstallation.AddSideInstallation("R-2024-2", "R-2023-2");

                Assert.True(File.Exists(Path.Combine(folders.Root, "InstallationConfiguration.xml")));
                Assert.True(SideInstallation.GetSideInstallationsForReleaseName("R-2024-1", out IEnumerable<string> names));
                Assert.Equal(new[] { "R-2023-2" }, names.ToArray());
                Assert.True(SideInstallation.IsSideInstallation("R-2023-2"));
                // While two releases list R-2023-2 it cannot be uninstalled; once only one lists
                // it, it can.
                Assert.False(SideInstallation.CanUninstall("R-2023-2"));

                SideInstallation.RemoveSideInstallation("R-2024-2", "R-2023-2");
                // Removing its only side installation leaves the release with none.
                Assert.False(SideInstallation.HasSideInstallation("R-2024-2"));
                Assert.True(SideInstallation.CanUninstall("R-2023-2"));
            }
        }

        [Fact]
        public void UnknownReleaseGivesFalseAndAnEmptyList()
        {
            using (var folders = new TestFolders())
            {
                folders.SetDirectory("InstallPath", folders.Root);

                // An unknown release still gives a usable, empty list besides the false result.
                Assert.False(SideInstallation.GetSideInstallationsForReleaseName("R-2099-1", out IEnumerable<string> names));
                Assert.Empty(names);
            }
        }
    }
}
