/*
 * Shows a settings tab where the user picks the primary and local alternate connection for the
 * project database, creates, edits or resets connections, and tests them. Connections and database
 * records are read from XML into two lists, changed in memory, written back, and the combo boxes
 * are then rebuilt from a fresh read. Selection handlers are muted by a flag while the combos are
 * rebuilt in code, so rebuilding does not write settings again. Connection tests run on a
 * background task and send progress lines back through ProgressTest, which appends them to the
 * message box on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelroVo.Controls;
using SelroVo.Database;
using SelroVo.Dialogs;
using SelroVo.Helper;
using SelroVo.Models;
using SelroVo.Properties;
using SelroVo.Registry;

namespace SelroVo.TabViews
{
    public partial class DatabaseView : UserControl, IZenneliaUserControl
    {
        #region members

        /// <summary>
        /// True while InitComboConnections refills and selects combo items, so both
        /// SelectedIndexChanged handlers return at once instead of saving changes the user never
        /// made.
        /// </summary>
        private bool _initComboSelectStatus;
        /// <summary>
        /// Cached connection list; it is replaced by ReadConnections and by every
        /// GetConnectionFromGuid call, so it reflects the last XML read.
        /// </summary>
        private List<ConnectionInfo> _connections;
        /// <summary>
        /// Cached database records, one of which is the project database that GetZenneliaDb picks
        /// out; replaced on each XML read.
        /// </summary>
        private List<DatabaseInfo> _databases;

        #endregion

        #region construct

        public DatabaseView()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void UcDatabase_Load(object sender, EventArgs e)
        {
            Init();
        }

        private void Init()
        {
            InitComboConnections();
        }

        private void InitComboConnections()
        {
            // Set before the combos are touched and cleared only after selection and visibility
            // are settled, so no handler fires ChangeConnection in between.
            _initComboSelectStatus = true;
            ReadConnections();

            // The primary combo lists every connection; the alternate combo receives only local,
            // non-alias ones.
            SetComboConnections(cbConnectionsPrimary, true);
            SetComboConnections(cbConnectionsAlternate, false);
            SetSelectedConnections();
            CheckComboStatus();
            _initComboSelectStatus = false;

            // The tooltip text names either the alias or the file name of the project database,
            // depending on whether its connection uses an alias.
            var db = GetZenneliaDb(_databases);
            var conn = CommonFunctions.GetConnectionFromDatabase(db, _connections, false);
            var tt = new ToolTip();
            var txt = "Die ZENNELIA Datenbank der Projekte wird über einen definierten Namen oder Alias verwendet.";
            txt += Environment.NewLine;
            txt += "Zum Anpassen des Namens verwenden Sie das Kontextmenü auf dem Text <ZENNELIA Projekte>.";
            txt += Environment.NewLine;
            if (conn.UseAlias)
            {
                txt += string.Format("Aktuell wird der Alias <{0}> verwendet", db.AliasName);
            }
            else
            {
                txt += string.Format("Aktuell wird die Datei <{0} verwendet", db.DbName);
            }

            tt.IsBalloon = true;
            tt.SetToolTip(lbZenneliaDB, txt);

            txt = "Alternative Verbindungen werden verwendet, wenn die Datenbank für ZENNELIA Projekte";
            txt += Environment.NewLine;
            txt += "auf einen externen Server gesetzt wird. Sollte der externe Server nicht verfügbar sein";
            txt += Environment.NewLine;
            txt += "wird automatisch der alternative Server verwendet. Der alternative Server ist immer lokal!";
            tt.SetToolTip(lblAlternate, txt);
        }

        /// <summary>
        /// Rebuilds the items of one combo from _connections; each item shows "PublicName
        /// (Provider)" and keeps the connection guid as its tag, e.g. a local sqlite connection
        /// "Main" appears as "Main (sqlite)".
        /// </summary>
        private void SetComboConnections(ComboBox cb, bool externalAllowed)
        {
            cb.Items.Clear();
            foreach (var c in _connections)
            {
                // With externalAllowed false a connection must be local and must not use an alias
                // to be listed; both tests skip to the next connection.
                if (!externalAllowed && !c.IsLocalComputer)
                {
                    continue;
                }

                if (!externalAllowed && c.UseAlias)
                {
                    continue;
                }

                var txt = $"{c.PublicName} ({c.Provider})";
                // sqlite connections are listed only when ISSQLiteSupported returns true; all
                // other providers are always listed.
                if (ConnectionInfo.ISSQLiteSupported() || c.Provider != "sqlite")
                {
                    cb.Items.Add(new ComboBoxItem(txt, 0, c.Guid));
                }
            }
        }

        /// <summary>
        /// Selects in each combo the item whose tag matches the guid stored on the project
        /// database; if no item matches, that combo's selection is left as it was.
        /// </summary>
        private void SetSelectedConnections()
        {
            var zenneliaDb = GetZenneliaDb(_databases);
            SetSelectedItem(cbConnectionsPrimary, zenneliaDb.ConnectionGuid);
            SetSelectedItem(cbConnectionsAlternate, zenneliaDb.AlternateConnectionGuid);

            GetOtherDb(_databases);
        }

        /// <summary>
        /// Decides whether the alternate combo and its label are shown: they stay hidden when the
        /// primary combo holds exactly one item, when the primary and alternate selections carry
        /// the same guid, or when the primary connection is missing or on the local computer.
        /// </summary>
        private void CheckComboStatus()
        {
            var b = cbConnectionsPrimary.Items.Count != 1;
            var primaryGuid = GetGuidFromSelectedItem(cbConnectionsPrimary);
            var secGuid = GetGuidFromSelectedItem(cbConnectionsAlternate);
            var otherGuid = GetGuidFromSelectedItem(cbConnectionsAlternate);
            if (primaryGuid == secGuid && primaryGuid == otherGuid)
            {
                b = false;
            }

            // This lookup rereads the connection list from XML and replaces _connections.
            var conn = GetConnectionFromGuid(primaryGuid);
            if (conn == null || conn.IsLocalComputer)
            {
                b = false;
            }

            cbConnectionsAlternate.Enabled = b;
            // Visibility follows the enabled state so a disabled alternate choice is never shown
            // to the user.
            if (!cbConnectionsAlternate.Enabled)
            {
                cbConnectionsAlternate.Visible = false;
                lblAlternate.Visible = false;
            }
            else
            {
                cbConnectionsAlternate.Visible = true;
                lblAlternate.Visible = true;
            }
        }

        /// <summary>
        /// writes a message w/o cleaning the last one
        /// </summary>
        /// <param name="message">message to write</param>
        private void AddMessage(string message)
        {
            _tbMessages.AppendText(message + Environment.NewLine);
        }

        /// <summary>
        /// gets a message from the background task what should be written
        /// where @userState is a string or the TestResults object
        /// if @userState is no TestResults object write it as def message
        /// otherwise use the properties of the object in the message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgressTest(object sender, ProgressChangedEventArgs e)
        {
            // Invoke runs the update on the UI thread, because this handler is called from the
            // background task started in CheckConnection.
            Invoke(new MethodInvoker(() =>
            {
                if (e.UserState is TestResults testResults)
                {
                    var database = testResults.Database;
                    var connection = testResults.Connection;
                    var message = testResults.ResultString;

                    // Only results that carry both a database and a connection are expanded with
                    // the resource format; the start notice passes nulls and is printed as its
                    // plain text.
                    if (database != null && connection != null)
                    {
                        message = string.Format(
                            Resources.TestStartedForSpecificDatabase, database.PublicName, connection.PublicName,
                            testResults.ResultString);
                    }

                    AddMessage(Common.GetMessageWithTimeStamp(message));
                }
                else if (e.UserState is string)
                {
                    AddMessage(Common.GetMessageWithTimeStamp(e.UserState.ToString()));
                }
            }));
        }

        /// <summary>
        /// returns the zennelia db from list
        /// </summary>
        /// <param name="databases">list with databases</param>
        /// <returns>if exists zennelia projects db info otherwise new db info with default settings</returns>
        private static DatabaseInfo GetZenneliaDb(List<DatabaseInfo> databases)
        {
            return CommonFunctions.GetZenneliaDb(databases);
        }

        /// <summary>
        /// get the other database
        /// </summary>
        /// <param name="databases">database informations</param>
        /// <returns>other dataset or null</returns>
        private static DatabaseInfo GetOtherDb(List<DatabaseInfo> databases)
        {
            return CommonFunctions.GetOtherDb(databases);
        }

        /// <summary>
        /// sets a special item in combobox by guid
        /// </summary>
        /// <param name="cb">Combobox to set</param>
        /// <param name="guid">guid of connection at the tag field in items</param>
        private void SetSelectedItem(ComboBox cb, string guid)
        {
            // Compares each item's tag as a string with the guid and stops at the first match; an
            // item without a tag is skipped.
            foreach (ComboBoxItem item in cb.Items)
            {
                if (item.Tag == null || item.Tag.ToString() != guid)
                {
                    continue;
                }

                cb.SelectedItem = item;
                SetSelectedItemTooltip(guid, cb);

                break;
            }
        }

        /// <summary>
        /// (re)reads the connections from xml
        /// </summary>
        private void ReadConnections()
        {
            // A single XML read fills both lists, so connections and databases stay consistent
            // with each other.
            var func = XmlFunctions.ReadConnectionsAndDatabasesFromXml(null);
            _connections = func.Item1;
            _databases = func.Item2;
        }

        /// <summary>
        /// saves the Connections and the DAtabaseInfo for zennelia and other databases to xml
        /// </summary>
        private void SaveConnectionsAndDatabases()
        {
            XmlFunctions.SaveConnectionsAndDatabasesToXml(_connections, _databases, null);
        }

        private void CmdCheck1_Click(object sender, EventArgs e)
        {
            ClearMessages();

            CheckConnection(cbConnectionsPrimary, true);
        }

        private void ClearMessages()
        {
            _tbMessages.Clear();
        }

        /// <summary>
        /// gets a database connection from guid
        /// </summary>
        /// <param name="guid">guid of connection</param>
        /// <returns>database connection</returns>
        private ConnectionInfo GetConnectionFromGuid(string guid)
        {
            // Replaces _connections with a fresh list from XML before searching, so callers always
            // see the saved state; returns null when no connection has this guid.
            _connections = XmlFunctions.GetConnectionList();

            return _connections.FirstOrDefault(cn => cn.Guid == guid);
        }

        /// <summary>
        /// checks the selected item (db connection) from combobox
        /// </summary>
        /// <param name="cb">combobox to use</param>
        /// <param name="zenneliaDB">TRUE to work with zennelia db</param>
        private void CheckConnection(ComboBox cb, bool zenneliaDB)
        {
            // Returns silently when there is nothing selected, the item has no tag, or the guid no
            // longer exists in the saved connections.
            if (cb.SelectedItem == null)
            {
                return;
            }

            var selectedItem = (ComboBoxItem)cb.SelectedItem;
            if (selectedItem.Tag == null)
            {
                return;
            }

            var cn = GetConnectionFromGuid(selectedItem.Tag.ToString());
            if (cn == null)
            {
                return;
            }

            ConnectionInfo alternateConnectionInfo = null;
            //start with local alternate connection?
            if (cbConnectionsAlternate.Enabled && cbConnectionsAlternate.SelectedItem != null)
            {
                alternateConnectionInfo = GetConnectionFromGuid(
                    ((ComboBoxItem)cbConnectionsAlternate.SelectedItem).Tag.ToString());
            }

            ClearMessages();

            Task.Factory.StartNew(() =>
            {
                //add progress only for external connections
                if (!cn.IsLocalComputer)
                {
                    ProgressTest(this,
                        new ProgressChangedEventArgs(
                            0,
                            new TestResults(
                                Resources.TestConnectionStartedPleaseWait, null, null, null)));
                }

                // Reloads database records from XML so the test uses the saved settings, not edits
                // held only in memory.
                _databases = XmlFunctions.GetDatabaseList();
                if (zenneliaDB)
                {
                    var db = GetZenneliaDb(_databases);
                    var result = CommonFunctions.CheckUsabilityForOneDatabase(cn, db, ProgressTest);

                    if (result == Database.Constants.EDatabaseCheck.Ok)
                    {
                        ProgressTest(this,
                            new ProgressChangedEventArgs(
                                0,
                                new TestResults(
                                    "OK",
                                    null,
                                    db,
                                    cn)));
                    }
                    else
                    {
                        ProgressTest(this,
                            new ProgressChangedEventArgs(
                                0,
                                new TestResults(
                                    "Failed",
                                    null,
                                    db,
                                    cn)));
                    }

                    // After a successful primary check the current-user setting "AlternateDB" is
                    // stored as 0.
                    if (result == Database.Constants.EDatabaseCheck.Ok)
                    {
                        Functions.SetZenneliaCuSettings("AlternateDB", 0);
                    }

                    if (cbConnectionsAlternate.Enabled && alternateConnectionInfo != null)
                    {
                        // The alternate connection is tested against the same project database
                        // record as the primary one.
                        var otherDb = GetZenneliaDb(_databases);
                        result = CommonFunctions.CheckUsabilityForOneDatabase(
                            alternateConnectionInfo, otherDb, ProgressTest);
                        if (result == Database.Constants.EDatabaseCheck.Ok)
                        {
                            ProgressTest(this,
                                new ProgressChangedEventArgs(
                                    0,
                                    new TestResults(
                                        "OK",
                                        null,
                                        otherDb,
                                        alternateConnectionInfo)));
                        }
                        else
                        {
                            ProgressTest(this,
                                new ProgressChangedEventArgs(
                                    0,
                                    new TestResults(
                                        "Failed",
                                        null,
                                        otherDb,
                                        alternateConnectionInfo)));
                        }
                    }
                }
                else
                {
                    // Each non-project database is tested against the one selected connection,
                    // each producing its own result line.
                    foreach (var other in _databases.Where(c => !c.IsZenneliaProjectDb()))
                    {
                        var result = CommonFunctions.CheckUsabilityForOneDatabase(cn, other, ProgressTest);

                        if (result == Database.Constants.EDatabaseCheck.Ok)
                        {
                            ProgressTest(this,
                                new ProgressChangedEventArgs(
                                    0,
                                    new TestResults(
                                        "OK",
                                        null,
                                        other,
                                        cn)));
                        }
                        else
                        {
                            ProgressTest(this,
                                new ProgressChangedEventArgs(
                                    0,
                                    new TestResults(
                                        "Failed",
                                        null,
                                        other,
                                        cn)));
                        }
                    }
                }
            });
        }

        private void EditConnection_Click(object sender, EventArgs e)
        {
            // The dialog receives the cached connection list itself, so the save below writes
            // whatever that list holds after the dialog closes.
            var dlg = new AddEditConnection(_connections);
            // The project database is handed to the dialog only when the primary combo has a
            // tagged selection.
            if (cbConnectionsPrimary.SelectedItem != null &&
                ((ComboBoxItem)cbConnectionsPrimary.SelectedItem).Tag != null)
            {
                dlg.ActiveDatabase = GetZenneliaDb(_databases);
            }

            // Any result other than Cancel counts as accepted: the lists are saved, the view is
            // rebuilt and the primary connection is tested again.
            if (dlg.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            SaveConnectionsAndDatabases();

            Init();
            ClearMessages();
            CheckConnection(cbConnectionsPrimary, true);
        }

        private void CmdNew_Click(object sender, EventArgs e)
        {
            var dlg = new AddEditConnection();
            dlg.ShowDialog();

            if (dlg.DialogResult != DialogResult.OK)
            {
                return;
            }

            // Rereads both lists so the new connection is appended to the saved state rather than
            // to stale cached data.
            var func = XmlFunctions.ReadConnectionsAndDatabasesFromXml(null);
            _connections = func.Item1;
            _databases = func.Item2;

            // Measured before the add: true only when no connection existed yet, in which case the
            // first connection is applied to every database.
            var setConnectionToZennelia = _connections.Count == 0;
            _connections.Add(dlg.NewConnection);
            var zenneliaDB = GetZenneliaDb(_databases);
            // The project database always switches to the newly created connection, whether or not
            // it is also applied to all databases.
            zenneliaDB.ConnectionGuid = dlg.NewConnection.Guid;

            XmlFunctions.SaveConnectionsAndDatabasesToXml(_connections, _databases, null);

            if (setConnectionToZennelia || dlg.ApplyConnectionToAllDatabases)
            {
                CommonFunctions.SetConnectionToAllDatabases(dlg.NewConnection.Guid);
            }

            InitComboConnections();
        }

        /// <summary>
        /// gets the selected guid from combo box with guid in tag field
        /// </summary>
        /// <param name="sender">combobox with the selected item</param>
        /// <returns>selected guid</returns>
        private static string GetGuidFromSelectedItem(object sender)
        {
            var c = (ComboBox)sender;
            if (c.SelectedItem == null)
            {
                return null;
            }

            var ci = (ComboBoxItem)c.SelectedItem;
            if (ci.Tag != null)
            {
                return ci.Tag.ToString();
            }

            return null;
        }

        /// <summary>
        /// changes zennelia database connection
        /// </summary>
        /// <param name="sender">has combobox with database connection</param>
        /// <param name="e">ignored</param>
        private void CbConnections1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_initComboSelectStatus)
            {
                return;
            }

            var guid = GetGuidFromSelectedItem(sender);
            ChangeConnection(guid, ENumDatabaseConnectionType.ZenneliaDb);

            var cb = (ComboBox)sender;
            SetSelectedItemTooltip(guid, cb);

            SetAllConnections();

            var conn = GetConnectionFromGuid(guid);
            if (!conn.IsLocalComputer || conn.UseAlias)
            {
                return;
            }

            CommonFunctions.SetConnectionToAllDatabases(guid);
            ReadConnections();
            SetSelectedConnections();
        }

        /// <summary>
        /// Takes the alternate guid of the first project database found, or an empty string when
        /// there is none, and writes it as both primary and alternate guid of every other database
        /// before saving; e.g. an alternate "B" gives each other database "B" for both.
        /// </summary>
        private void SetAllConnections()
        {
            var guid = string.Empty;

            foreach (var data in _databases)
            {
                if (!data.IsZenneliaProjectDb())
                {
                    continue;
                }

                guid = data.AlternateConnectionGuid;
                break;
            }

            foreach (var data in _databases)
            {
                if (data.IsZenneliaProjectDb())
                {
                    continue;
                }

                data.ConnectionGuid = guid;
                data.AlternateConnectionGuid = guid;
            }

            SaveConnectionsAndDatabases();
        }

        private void SetSelectedItemTooltip(string guid, Control cb)
        {
            var tt = new ToolTip();
            tt.IsBalloon = true;
            var conn = GetConnectionFromGuid(guid);
            var text = conn.ServerName;
            if (text == "127.0.0.1")
            {
                text = "MyComputer";
            }

            var txt = string.Format(Resources.OnServerWithProvider, conn.PublicName, text, conn.Provider);
            tt.SetToolTip(cb, txt);
        }

        /// <summary>
        /// changes alternate (wenn main db is external server) zennelia database connection
        /// </summary>
        /// <param name="sender">has combobox with database connection</param>
        /// <param name="e">ignored</param>
        private void CbConnections2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_initComboSelectStatus)
            {
                return;
            }

            var guid = GetGuidFromSelectedItem(sender);
            ChangeConnection(guid, ENumDatabaseConnectionType.ZenneliaDbAlternate);

            var cb = (ComboBox)sender;
            SetSelectedItemTooltip(guid, cb);
        }

        /// <summary>
        /// changes database connection
        /// </summary>
        /// <param name="guid">guid for connection</param>
        /// <param name="dbType">enum which database should be changed</param>
        private void ChangeConnection(string guid, ENumDatabaseConnectionType dbType)
        {
            ReadConnections();
            var conn = GetConnectionFromGuid(guid);
            if (conn == null)
            {
                return;
            }

            var databases = new List<DatabaseInfo>();
            var isAlternate = false;
            switch (dbType)
            {
                case ENumDatabaseConnectionType.ZenneliaDb:
                    databases.Add(GetZenneliaDb(_databases));
                    break;
                case ENumDatabaseConnectionType.ZenneliaDbAlternate:
                    databases.Add(GetZenneliaDb(_databases));
                    isAlternate = true;
                    break;
                case ENumDatabaseConnectionType.OtherDbs:
                    databases.AddRange(_databases.Where(db => !db.IsZenneliaProjectDb()));
                    break;
            }

            // Holds the alternate guid being replaced, so every database still pointing at it can
            // be cleared afterwards.
            var oldAlternateConnectionGuid = (string)null;
            foreach (var db in databases)
            {
                if (isAlternate)
                {
                    // Recorded only when the guid really changes; picking the same connection
                    // again leaves nothing to clear.
                    if (db.AlternateConnectionGuid != conn.Guid)
                    {
                        oldAlternateConnectionGuid = db.AlternateConnectionGuid;
                    }
                    db.AlternateConnectionGuid = conn.Guid;
                }
                if (!isAlternate)
                {
                    db.ConnectionGuid = conn.Guid;
                }
            }

            // Example: the project database changes alternate from "A" to "B"; it already holds
            // "B", and any other database still on "A" gets an empty alternate guid.
            if (!string.IsNullOrEmpty(oldAlternateConnectionGuid))
            {
                foreach (var c in _databases.Where(c => c.AlternateConnectionGuid == oldAlternateConnectionGuid))
                {
                    c.AlternateConnectionGuid = "";
                }
            }

            SaveConnectionsAndDatabases();

            // The rebuild runs under the guard flag, so selecting items in code does not call back
            // into this method.
            InitComboConnections();
        }

        /// <summary>
        /// sets the name of zennelia database (p.e. for local installation)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ignored</param>
        private void CmSetZenneliaDatabaseName_Click(object sender, EventArgs e)
        {
            // The edit dialog is filled from the project database and its connection; the path and
            // the alias flag come from the connection.
            var db = GetZenneliaDb(_databases);
            var conn = CommonFunctions.GetConnectionFromDatabase(db, _connections, false);
            var dlg = new EditDatabaseName
            {
                DbPath = conn.Path2Db,
                DbFileName = db.DbName,
                DbAliasName = db.AliasName,
                IsAlias = conn.UseAlias
            };

            dlg.ShowDialog();
            if (dlg.DialogResult == DialogResult.Cancel)
            {
                return;
            }

            // Only the alias and file name are written back; the connection itself is not changed
            // here.
            db.AliasName = dlg.DbAliasName;
            db.DbName = dlg.DbFileName;

            SaveConnectionsAndDatabases();

            InitComboConnections();
        }

        #endregion

        #region interface

        /// <summary>
        /// Part of IZenneliaUserControl; this view loads its data in its Load handler instead, so
        /// nothing is done here.
        /// </summary>
        public void InitData()
        {
        }

        public string GetTitle()
        {
            return Resources.DBSettingsTitle;
        }

        #endregion

        /// <summary>
        /// After the user confirms, deletes the connection XML files, runs the database list check
        /// and the version check with download, and then rebuilds the view from what those calls
        /// leave on disk.
        /// </summary>
        private void _btnDefault_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Resources.DeleteConnections, "", MessageBoxButtons.YesNo) == DialogResult.No)
                return;
            XmlFunctions.DeleteConnectionXmls();

            XmlFunctions.CheckDatabaseList(null);
            XmlFunctions.CheckDatabaseVersionsWithDownload(null);
            this.Init();
        }

        /// <summary>
        /// Picks which records ChangeConnection updates: the project database's primary guid, its
        /// alternate guid, or the primary guid of all other databases.
        /// </summary>
        private enum ENumDatabaseConnectionType
        {
            ZenneliaDb = 1,
            ZenneliaDbAlternate,
            OtherDbs
        }
    }
}
