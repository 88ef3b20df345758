using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Controls.DataGridView;
using SelroVo.Dialogs;
using SelroVo.Registry;
using SelroVo.TabViews;
using Xunit;
using Zennelia.Tests.SelroVoBase;
using Resources = SelroVo.Properties.Resources;

namespace Zennelia.Tests.SelroVoViews
{
    public class TabViewTests
    {
        // The configuration dialog opens on its start tab and makes each tab's view on its first visit.
        [Fact]
        public void ConfigurationShowsTheViewOfEachTab()
        {
            // ViewState points the install, release and user folders at a temp tree and the
            // downloads at the local server, and puts everything back on Dispose.
            using (new ViewState())
            using (var config = new ZenneliaConfiguration { StartTab = "service" })
            {
                // the list the program makes at its start
                SelroVo.Database.XmlFunctions.CheckDatabaseList();
                // The handler is attached before Show, so a request raised while the form is shown
                // is still caught.
                bool updateCheck = false;
                config.UpdateCheckRequested += (sender, e) => updateCheck = true;
                config.Show();
                TabControl tabs = Ui.Field<TabControl>(config, "allTabs");
                // The update-check request marks that start-up has run, so the start tab is only
                // checked after it.
                Ui.Until(() => updateCheck);
                Assert.Equal("service", tabs.SelectedTab.Name);
                foreach (var tab in new[] { ("service", typeof(ServiceView)), ("settings", typeof(SettingsView)), ("license", typeof(LicenceView)),
                                            ("release", typeof(InstallationsView)), ("database", typeof(DatabaseView)), ("component", typeof(ComponentView)) })
                {
                    tabs.SelectedTab = tabs.TabPages[tab.Item1];
                    // Pumping lets the tab-change handler build the view before the page's
                    // controls are counted.
                    Application.DoEvents();
                    // Single fails if a page holds no view or more than one, so the view must be
                    // made once only.
                    Assert.IsType(tab.Item2, tabs.SelectedTab.Controls.Cast<Control>().Single());
                }
            }
        }

        [Fact]
        public void SettingsGridWritesTheChosenValuesFoldersAndLicenceLogging()
        {
            // Only these four values are restored; the directory values are restored by ViewState.
            using (var state = new ViewState())
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "InternetCheckStatus", "LanguageShell", "UseOpenGlHwA", "UseOpenGlHwA106"))
            {
                Functions.SetZenneliaCuSettings("InternetCheckStatus", 1);
                // Deleting the 106 value leaves that row unset.
                Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, "UseOpenGlHwA106");
                // The licence logging row has an empty registry key and reads this file instead:
                // the plain name reads as 0.
                File.WriteAllText(Path.Combine(state.ReleaseFolder, "Zennelia.Licensing.Common.NLog.config"), "");
                using (var view = new SettingsView())
                using (Ui.Host(view))
                {
                    DataGridView grid = Ui.Field<DataGridView>(view, "DGVData");
                    Assert.Equal(1, Row(grid, "InternetCheckStatus").Value);
                    Assert.Equal(0, Row(grid, "").Value);

                    // Each assignment goes through the grid's write-back, which the asserts below
                    // read from the registry and files.
                    Row(grid, "InternetCheckStatus").Value = 2;
                    Row(grid, "LanguageShell").Value = 1033;
                    Row(grid, "UseOpenGlHwA").Value = 0;
                    Row(grid, "").Value = 1;

                    Assert.Equal(2, Functions.GetZenneliaCuSettingsInt("InternetCheckStatus", 0));
                    Assert.Equal(1033, Functions.GetZenneliaCuSettingsInt("LanguageShell", 0));
                    // The language is also written into ProgramList.xml in the user folder.
                    Assert.Contains("LanguageShell=\"1033\"", File.ReadAllText(Path.Combine(state.Sub("UserPath"), "ProgramList.xml")));
                    // the 106 row, unset, follows the main row's value
                    Assert.Equal(0, Functions.GetZenneliaCuSettingsInt("UseOpenGlHwA", 9));
                    Assert.Equal(2, Functions.GetZenneliaCuSettingsInt("UseOpenGlHwA106", 9));
                    // Choosing 1 on the logging row leaves the file under its _disabled name.
                    Assert.True(File.Exists(Path.Combine(state.ReleaseFolder, "Zennelia.Licensing.Common.NLog_disabled.config")));

                    // temp folder row: the chosen folder is written, a root folder is not
                    string temp = state.Sub("NewTemp");
                    // Every folder dialog is confirmed with OK.
                    using (Ui.Answer(dialog => dialog.DialogResult = DialogResult.OK))
                    {
                        // A root folder is refused, so the temp path stays the one ViewState set.
                        ChooseFolder(grid, 2, "/");
                        Assert.Equal(state.Sub("TmpPath"), SelroVo.Settings.GetZenneliaTempPathCu());
                        ChooseFolder(grid, 2, temp);
                    }

                    Assert.Equal(temp, SelroVo.Settings.GetZenneliaTempPathCu());
                }
            }
        }

        // Without a system licence the tab installs and shows the demo licence, with no products;
        // the hotline actions are refused.
        [Fact]
        public void LicenceTabShowsTheDemoLicenceAndRefusesToChangeIt()
        {
            using (var state = new ViewState())
            using (var view = new LicenceView())
            using (Ui.Host(view))
            {
                // ViewState moved any system licence aside, so this file is the demo licence that
                // the view installed.
                string licence = LicenseFunctions.SystemLicenseFilename();
                byte[] demo = File.ReadAllBytes(licence);
                Assert.Contains("13185", Ui.Field<Label>(view, "lbLicenseOwner").Text);
                Assert.Equal(0, Ui.Field<DataGridView>(view, "DGVData").Rows.Count);

                // Counts the password prompts, one per action.
                int asked = 0;
                using (Ui.Answer(dialog =>
                {
                    // The password dialog is filled and closed rather than confirmed; any other
                    // dialog is confirmed with OK.
                    if (dialog is InputPassword)
                    {
                        asked++;
                        Ui.Field<TextBox>(dialog, "txValue").Text = "1234";
                        dialog.Close();
                    }
                    else
                    {
                        dialog.DialogResult = DialogResult.OK;
                    }
                }))
                {
                    Ui.Call(view, "CmdDeleteSystemLicense_Click");
                    Ui.Call(view, "ResetDemoTimeBounds_Click");
                }

                Assert.Equal(2, asked);
                // Neither action may change the licence file by a single byte.
                Assert.Equal(demo, File.ReadAllBytes(licence));
            }
        }

        // The component list comes from the server; "check and install" downloads the installers,
        // whose msiexec run (Windows only) fails and is reported.
        [Fact]
        public void ComponentsOfTheReleaseAreListedDownloadedAndTheirInstallReported()
        {
            string[] cached = { "ZenneliaBase_2022.msi", "SSCERuntime_x64-DEU.msi" };
            // The installers are deleted first, so their presence at the end shows that they were
            // downloaded.
            cached = cached.Select(i => Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), i)).ToArray();
            cached.ToList().ForEach(File.Delete);
            using (new ViewState())
            using (var view = new ComponentView())
            using (Ui.Host(view))
            {
                // Loads the component list from the server.
                view.InitData();
                DataGridView grid = Ui.Field<DataGridView>(view, "DGVComponents");
                Assert.Equal(new[] { "ZenneliaBase", "SQLCE4 Runtime" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                Assert.NotNull(grid.Rows[0].ContextMenuStrip);
                Assert.Contains("ComponentsDefault.xml", Ui.Field<Label>(view, "lbComponentFile").Text);

                Ui.Call(view, "cmdCheckInstallAllComponents_Click");
                // The message is in German; Until fails the test after 60 s if both failures are
                // not reported.
                Ui.Until(() => Ui.Field<TextBox>(view, "_tbMessages").Text.Contains("2 Komponente(n) konnten nicht installiert werden."));
                Assert.All(cached, file => Assert.True(File.Exists(file)));
            }

            // Cleans up the downloaded installers.
            cached.ToList().ForEach(File.Delete);
        }

        /// <summary>
        /// Finds the value cell (column 1) whose first combo item carries the key. Single throws on
        /// none or several, so keys, the empty one included, must be unique among the rows.
        /// </summary>
        private static DataGridViewCell Row(DataGridView grid, string key) =>
            Enumerable.Range(0, grid.Rows.Count).Select(i => grid.Rows[i].Cells[1])
                      .Single(c => c is DataGridViewComboBoxCell cell && cell.Items.Count > 0 && ((DataGridViewComboBoxItem)cell.Items[0]).RegistryKey == key);

        // The dialog offers the folder shown in the cell; the cell's button opens it.
        private static void ChooseFolder(DataGridView grid, int row, string folder)
        {
            // The value is set first because the dialog starts from the folder in the cell.
            DataGridViewCell cell = grid.Rows[row].Cells[1];
            cell.Value = folder;
            // This cell type exposes its editing control as a public property. The folder button's
            // handler is invoked on it with a null sender.
            Ui.Call(cell.GetType().GetProperty("EditingControl").GetValue(cell), "button_Click");
        }
    }
}
