using System.IO;
using System.Linq;
using SelroVo.TabViews;
using Xunit;

namespace Zennelia.Tests.SelroVoUi
{
    public class InstallationsViewTests
    {
        [Fact]
        public void ReleaseListHoldsTheLabelFilesOfTheReleases_SideInstallationsOnlyWhenAsked()
        {
            using (var folders = new TestFolders())
            {
                folders.SetDirectory("InstallPath", folders.Root);
                foreach (string release in new[] { "R-2024-1", "R-2023-2" })
                {
                    File.WriteAllText(Path.Combine(folders.Sub(release), "Label.ID"), release);
                }
                // SelvoTor gets no Label.ID, so it never shows up in the list.
                folders.Sub("SelvoTor");
                // R-2023-2 is registered as a side installation, so it is listed only when side
                // installations are asked for.
                SideInstallation.AddSideInstallation("R-2024-1", "R-2023-2");

                // The entries are the paths of the Label.ID files, not the release names.
                Assert.Equal(new[] { Path.Combine(folders.Root, "R-2024-1", "Label.ID") }, InstallationsView.GetInstalledReleaseList(false));
                Assert.Equal(2, InstallationsView.GetInstalledReleaseList(true).Count());
            }
        }
    }
}
