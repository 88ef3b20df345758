using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using SelroVo.IO;
using SelroVo.TabViews;
using Xunit;
using Resources = SelroVo.Properties.Resources;

namespace Zennelia.Tests.SelroVoViews
{
    // The service tab's links, clicked after choosing their category.
    public class ServiceViewTests : IDisposable
    {
        private readonly ViewState _state = new ViewState();
        private readonly ServiceView _view = new ServiceView();
        private readonly Form _host;

        public ServiceViewTests()
        {
            _host = Ui.Host(_view);
        }

        public void Dispose()
        {
            _host.Dispose();
            _state.Dispose();
        }

        [Fact]
        public void CacheAndTempFolderAreCleaned()
        {
            string cache = Directories.GetZenneliaCachePath();
            string kept = Path.Combine(cache, "Connections.XML");
            File.WriteAllText(kept, "<ConnectionsAndDatabases/>");
            string cached = Path.Combine(Directory.CreateDirectory(Path.Combine(cache, "htabs")).FullName, "a.txt");
            File.WriteAllText(cached, "");
            string temp = Path.Combine(_state.Sub("TmpPath"), "b.txt");
            File.WriteAllText(temp, "");

            // Clearing the cache must remove the htabs folder but keep Connections.XML.
            Click("_btnMaintainance_Click", Resources.ClearZenneliaCache);
            Ui.Until(() => Messages.Contains(Resources.DirectoryCleaned));
            Assert.False(Directory.Exists(Path.GetDirectoryName(cached)));
            Assert.True(File.Exists(kept));

            Click("_btnMaintainance_Click", Resources.CleanZenneliaTempDir);
            Ui.Until(() => !File.Exists(temp));
        }

        [Fact]
        public void ReportGoesToTheWebServiceWithItsAttachments()
        {
            File.WriteAllText(Path.Combine(_state.Sub("UserPath"), "GraphicsInfo.xml"), "<caps/>");
            using (Ui.Answer(dialog => dialog.DialogResult = DialogResult.Yes))
            {
                Click("_btnMaintainance_Click", Resources.CreateReport);
                Ui.Until(() => Messages.Contains("Report erfolgreich gesendet"));
            }

            // The web service at port 8089 returns the last report it received, which must list
            // all three attachments.
            string report = new WebClient().DownloadString("http://127.0.0.1:8089/zennelia/last/fsoreport");
            Assert.Contains("<FileName>GraphicsInfo.xml</FileName>", report);
            Assert.Contains("<FileName>EventLog.log</FileName>", report);
            Assert.Contains("<FileName>SystemInfo.txt</FileName>", report);
        }

        // Demo projects are unpacked into the chosen folder once; a second download finds them.
        [Fact]
        public void DemoProjectsAreDownloadedIntoTheChosenFolder()
        {
            using (Ui.Answer(dialog => dialog.DialogResult = DialogResult.OK))
            {
                Click("btnInstallation_Click", Resources.DownloadDemoProjects);
                Ui.Until(() => Messages.Contains("DemoProjectsFolders.zip"));
                // The download ends up unpacked under the ViewState root, in DemoProjectsFolders.
                Assert.True(File.Exists(Path.Combine(_state.Root, "DemoProjectsFolders", "Durchlauftraeger", "Projekt.txt")));

                Click("btnInstallation_Click", Resources.DownloadDemoProjects);
                Ui.Until(() => Messages.Contains(Resources.DemoProjectsAlreadyExists));
            }
        }

        private string Messages => Ui.Field<TextBox>(_view, "_tbMessages").Text;

        private void Click(string category, string link)
        {
            Ui.Call(_view, category);
            // The protected OnClick is called through Ui.Call. Single means the link text must
            // match exactly one LinkLabel in _panelControls.
            Ui.Call(Ui.Field<Control>(_view, "_panelControls").Controls.OfType<LinkLabel>().Single(l => l.Text == link), "OnClick", EventArgs.Empty);
        }
    }
}
