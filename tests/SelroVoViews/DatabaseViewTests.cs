using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Database;
using SelroVo.Dialogs;
using SelroVo.Models;
using SelroVo.TabViews;
using Xunit;

namespace Zennelia.Tests.SelroVoViews
{
    // The database tab and its dialogs on Connections.XML, with SQLite file databases.
    public class DatabaseViewTests : IDisposable
    {
        /// <summary>
        /// ViewState is made for each test and disposed after it.
        /// </summary>
        private readonly ViewState _state = new ViewState();

        public void Dispose()
        {
            _state.Dispose();
        }

        // The project database is checked on the chosen connection (usable, then a missing folder),
        // renamed, and gets the connection made in the new-connection dialog.
        [Fact]
        public void ProjectDatabaseConnectionIsCheckedChosenAndMadeAndTheDatabaseRenamed()
        {
            // This folder is never created, so the check on this connection fails.
            ConnectionInfo missing = new ConnectionInfo(true, Path.Combine(_state.Root, "missing")) { PublicName = "Missing" };
            // SaveList points the project database at the first connection given.
            SaveList(new ConnectionInfo(true, _state.Sub("FBData")), missing);
            using (var view = new DatabaseView())
            using (Ui.Host(view))
            {
                Ui.Call(view, "CmdCheck1_Click");
                // The check reports into the message box later, so the test waits for the text.
                Ui.Until(() => Messages(view).Contains(": OK"));

                // Choosing index 1, the "Missing" connection, moves the project database to it at
                // once and saves it to the list.
                Ui.Field<ComboBox>(view, "cbConnectionsPrimary").SelectedIndex = 1;
                Assert.Equal(missing.Guid, Project().ConnectionGuid);
                Ui.Call(view, "CmdCheck1_Click");
                Ui.Until(() => Messages(view).Contains(": Failed"));

                // Answer handles the dialog opened inside its using block.
                using (Ui.Answer(dialog => { Ui.Field<TextBox>(dialog, "TxFilename").Text = "ZTRENAMED"; Ui.Call(dialog, "CmdOk_Click"); }))
                {
                    Ui.Call(view, "CmSetZenneliaDatabaseName_Click");
                }

                Assert.Equal("ZTRENAMED", Project().DbName);

                using (Ui.Answer(dialog =>
                {
                    ComboBox kinds = Ui.Field<ComboBox>(dialog, "cbConnections");
                    // The kind with Index 12 is the one shown as "(sqlite)" after the dialog
                    // closes.
                    kinds.SelectedItem = kinds.Items.Cast<ComboBoxItem>().Single(i => i.Index == 12);
                    Ui.Field<TextBox>(dialog, "txPublicName").Text = "Neu";
                    Ui.Call(dialog, "cmdOK_Click");
                }))
                {
                    Ui.Call(view, "CmdNew_Click");
                }

                Assert.Equal(XmlFunctions.GetConnectionList().Single(c => c.PublicName == "Neu").Guid, Project().ConnectionGuid);
                // The combo shows the public name followed by the provider in parentheses.
                Assert.Equal("Neu (sqlite)", Ui.Field<ComboBox>(view, "cbConnectionsPrimary").Text);
            }
        }

        // "Default" makes the list anew with the local connection; the databases come from the server.
        [Fact]
        public void DefaultMakesTheConnectionListAnew()
        {
            SaveList(new ConnectionInfo(true, _state.Sub("FBData")) { PublicName = "Old" });
            using (var view = new DatabaseView())
            using (Ui.Host(view))
            using (Ui.Answer(dialog => dialog.DialogResult = DialogResult.Yes))
            {
                Ui.Call(view, "_btnDefault_Click");
            }

            ConnectionInfo connection = XmlFunctions.GetConnectionList().Single();
            // The old connection is replaced, not kept under its old name.
            Assert.NotEqual("Old", connection.PublicName);
            Assert.Equal(Path.Combine(_state.Root, "FBData"), connection.Path2Db);
            Assert.Equal(connection.Guid, Project().ConnectionGuid);
            // The databases are created as ".LITE" files in the FBData folder.
            Assert.True(File.Exists(Path.Combine(_state.Root, "FBData", "FRILOCROSSSECTIONS.LITE")));
        }

        // The project folders' server is renamed for every folder on it and saved to the database.
        [Fact]
        public void ProjectFoldersGetTheNewServerName()
        {
            SaveList(new ConnectionInfo(true, _state.Sub("FBData")));
            // This is the provider of the project database on FBData, where the ProjectFolders
            // table is made.
            JALDERO.DB.Interface.IRalvizoProvider provider = CommonFunctions.GetCurrentProvider();
            provider.ExecuteCommand("CREATE TABLE ProjectFolders (gid TEXT, name TEXT, machine TEXT, share TEXT, path TEXT)");
            // The two rows name the server in different cases. Both are expected to be renamed.
            provider.ExecuteCommand("INSERT INTO ProjectFolders VALUES ('g1', 'A', 'OLDSRV', 'daten', 'Projekte/A'), ('g2', 'B', 'oldsrv', 'daten', 'B')");
            using (var content = new DatabaseContent())
            using (Ui.Answer(dialog =>
            {
                // Only the string dialog gets the new name; every other dialog is confirmed with
                // OK.
                if (dialog is DialogGetStringFromUser)
                {
                    Ui.Field<TextBox>(dialog, "TxTextFromUser").Text = "NEWSRV";
                    Ui.Call(dialog, "CmdOK_Click");
                }
                else
                {
                    dialog.DialogResult = DialogResult.OK;
                }
            }))
            {
                content.Show();
                DataGridView grid = Ui.Field<DataGridView>(content, "DGVData");
                // The current cell selects the row whose server is renamed.
                grid.CurrentCell = grid.Rows[0].Cells["Server"];
                Ui.Call(content, "cmChangeServerName_Click");
                Ui.Call(content, "CmdChangeServerName_Click");

                // The grid and the table in the database must both hold the new name.
                Assert.Equal(new object[] { "NEWSRV", "NEWSRV" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ServerFromDB"].Value));
                Assert.Equal(new object[] { "NEWSRV", "NEWSRV" }, provider.GetTableListSelect("SELECT machine FROM ProjectFolders").Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
            }
        }

        private static DatabaseInfo Project() => XmlFunctions.GetDatabaseList().Single(d => d.IsZenneliaProjectDb());

        private static string Messages(DatabaseView view) => Ui.Field<TextBox>(view, "_tbMessages").Text;

        private static void SaveList(params ConnectionInfo[] connections)
        {
            // The project database uses the first connection as both its primary and its
            // alternate.
            var project = new DatabaseInfo("ZTPROJECT", "FRILODATABASE", "Projekte") { ConnectionGuid = connections[0].Guid, AlternateConnectionGuid = connections[0].Guid };
            XmlFunctions.SaveConnectionsAndDatabasesToXml(connections.ToList(), new List<DatabaseInfo> { project });
        }
    }
}
