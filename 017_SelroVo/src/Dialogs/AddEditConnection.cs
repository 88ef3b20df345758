/*
 * Implements a dialog for adding or editing database connection settings. In add mode, a combo box
 * lists provider templates under heading rows, and choosing one builds a preset ConnectionInfo. In
 * edit mode, the combo box lists the connections passed in, and the chosen one is edited directly.
 * Each selection sets _currentConnection, which drives which inputs are shown or enabled and how
 * they are filled. OK validates the inputs, may migrate projects from SQLCE4 to SQLite and may
 * install the SQLCE4 provider, then writes the field values into NewConnection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using SelroVo.Database;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Models;
using SelroVo.Net;
using SelroVo.Properties;
using JALDERO.DB.Interface;
using SelroVo.Installation;
using System.Diagnostics;
using System.Threading.Tasks;
using FL.DbMigration;

namespace SelroVo.Dialogs
{
    public class AddEditConnection : Form
    {
        #region enums
        /// <summary>
        /// Each value is stored as a ComboBoxItem.Index and chooses the preset built on selection.
        /// The heading rows use 0, 100 and 200, which are outside this enum, and the drawing code
        /// relies on those numbers.
        /// </summary>
        private enum eAssistAction
        {
            FirebirdLocal = 1,
            FirebirdExtern = 2,
            MysqlExtern = 4,
            MsSqlExternal = 5,
            SqlCeLocal = 6,
            SqlCe4Local = 8,
            GivenConnection = 9,
            FirebirdExtern4 = 10,
            mariaDB = 11,
            SQLite = 12
        }
        #endregion

        #region properties
        /// <summary>
        /// True while Load fills the combo box, so that the selection handler ignores the change
        /// events this raises.
        /// </summary>
        private bool _initStatus;

        /// <summary>
        /// The connection shown in the inputs: a fresh preset in add mode, or an element of
        /// Connections in edit mode; null when a heading is selected.
        /// </summary>
        private ConnectionInfo _currentConnection;

        /// <summary>
        /// Null in add mode; in edit mode its order must match the combo box items, because the
        /// selection handler indexes it with the combo box's SelectedIndex.
        /// </summary>
        private List<ConnectionInfo> Connections;

        /// <summary>
        /// Only read here: it picks the initially selected connection and hides Delete for the
        /// connections this database uses.
        /// </summary>
        public DatabaseInfo ActiveDatabase;

        /// <summary>
        /// The result, filled only when OK succeeds; it is the same object as _currentConnection,
        /// so in edit mode the listed connection is changed in place.
        /// </summary>
        public ConnectionInfo NewConnection;

        private bool _editMode;

        /// <summary>
        /// Set to true only after a confirmed SQLite migration has run, so the caller can switch
        /// all databases to the new connection.
        /// </summary>
        public bool ApplyConnectionToAllDatabases;
        #endregion



        #region constructors

        /// <summary>
        /// Add mode: Connections stays null, so Load shows the provider templates, and Delete is
        /// hidden.
        /// </summary>
        public AddEditConnection()
        {
            InitializeComponent();
            _btnDelete.Visible = false;
        }

        /// <summary>
        /// Edit mode: the given list fills the combo box, and Delete may be shown depending on the
        /// selection.
        /// </summary>
        public AddEditConnection(List<ConnectionInfo> connections)
        {
            InitializeComponent();
            Connections = connections;
            _editMode = true;
            _btnDelete.Visible = true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns early when connections exist, so templates and given connections are never
        /// mixed. Items with Index 100 and 200 act as bold headings; selecting either one jumps
        /// back to the first row.
        /// </summary>
        private void InitConnections()
        {
            if (Connections != null && Connections.Any())
                return;

            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_header, 0));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.LocalDB, 100));

            // The SQLite entry appears only when the provider reports support for it.
            if (ConnectionInfo.ISSQLiteSupported())
                this.cbConnections.Items.Add(new ComboBoxItem(Resources.SqlLocal, (int)eAssistAction.SQLite));

            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_DefaultServer_4, (int)eAssistAction.SqlCe4Local));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.CentralDB, 200));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_MySQL_Externally, (int)eAssistAction.MysqlExtern));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.mariaDB, (int)eAssistAction.mariaDB));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_MS_SQL_MyComputer, (int)eAssistAction.MsSqlExternal));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_Firebird_Externally4, (int)eAssistAction.FirebirdExtern4));
            this.cbConnections.Items.Add(new ComboBoxItem(Resources.frmDialogServer_NewServer_Firebird_Externally, (int)eAssistAction.FirebirdExtern));
        }

        /// <summary>
        /// Sets _initStatus so that adding items fires no handler work, then clears it before
        /// setting SelectedIndex, so that this last assignment runs the handler once. In edit mode,
        /// the item order equals the Connections order, so i is also the combo box index. For
        /// example, if the active database uses the third connection, the selection is index 2.
        /// </summary>
        private void ConnectionEdit_Load(object sender, EventArgs e)
        {
            _initStatus = true;
            var selectIndex = 0;

            if (Connections != null && Connections.Any())
            {
                this.Text = Resources.EditConnectionTitle;
                this.cbConnections.Enabled = true;

                for (var i = 0; i < Connections.Count; i++)
                {
                    var conn = Connections[i];
                    this.cbConnections.Items.Add(new ComboBoxItem(conn.PublicName, (int)eAssistAction.GivenConnection, conn));

                    if (ActiveDatabase != null && ActiveDatabase.ConnectionGuid == conn.Guid)
                        selectIndex = i;
                }
            }
            else
            {
                this.InitConnections();
                // With nothing selected yet, all inputs start disabled until a template is chosen.
                EnableAllInput(this, false);
                this.Text = Resources.AddConnection;
            }

            _initStatus = false;
            this.cbConnections.SelectedIndex = selectIndex;
        }

        /// <summary>
        /// Recurses only into GroupBoxes that are direct children, and toggles TextBoxes and
        /// Buttons. It compares the exact runtime type, so subclasses of these types are not
        /// matched.
        /// </summary>
        private static void EnableAllInput(Control ctr, bool status = false)
        {
            foreach (Control cntrl in ctr.Controls)
            {
                var type = cntrl.GetType();

                if (type == typeof(GroupBox))
                    EnableAllInput(cntrl, status);

                if (type == typeof(TextBox))
                    cntrl.Enabled = status;

                if (type == typeof(Button))
                    cntrl.Enabled = status;
            }
        }

        /// <summary>
        /// First disables everything and hides the optional groups; it then re-enables only what
        /// the provider uses. An unrecognised provider string leaves only the public name editable
        /// and shows only the server group.
        /// </summary>
        private void EnableInputOnConnection(ConnectionInfo cn)
        {
            EnableAllInput(this, false);
            this.groupBoxServiceName.Visible = false;
            this.groupLogin.Visible = false;
            this.groupBoxServer.Visible = false;
            this.groupDatabaseFolder.Visible = false;

            if (cn == null)
                return;

            this.txPublicName.Enabled = true;
            this.txServerPort.Visible = true;
            this.txServerAddress.Visible = true;
            this._lblAddress.Visible = true;
            this._lblPort.Visible = true;
            this.groupBoxServer.Visible = true;
            switch (cn.Provider)
            {
                // File-based providers have no address, port or login; only the database folder
                // group is shown.
                case "sqlite":
                case "SQLCE4":
                case "SQLCE":
                    this._lblAddress.Visible = false;
                    this._lblPort.Visible = false;
                    this.txServerPort.Visible = false;
                    this.txServerAddress.Visible = false;
                    this.txServerPort.Enabled = false;
                    this.txPassword.Enabled = false;
                    this.txUserName.Enabled = false;
                    this.txServerAddress.Enabled = false;
                    this.txServiceDefinition.Enabled = false;
                    this.groupDatabaseFolder.Visible = true;
                    break;
                case "Firebird4":
                case "Firebird":
                    this.txServerPort.Enabled = true;
                    this.txPassword.Enabled = true;
                    this.txUserName.Enabled = true;
                    this.groupLogin.Visible = true;
                    // For local Firebird or MySQL/MariaDB, the address stays fixed; only remote
                    // servers take an edited address.
                    if (!cn.IsLocalComputer)
                        this.txServerAddress.Enabled = true;
                    break;
                case "MSSQL":
                    this.txServerPort.Enabled = true;
                    this.txServerAddress.Enabled = true;
                    this.txPassword.Enabled = true;
                    this.txUserName.Enabled = true;
                    this.txServiceDefinition.Enabled = true;
                    this.groupBoxServiceName.Visible = true;
                    this.groupLogin.Visible = true;
                    break;
                case "MariaDB":
                case "MYSQL":
                    this.txServerPort.Enabled = true;
                    this.txPassword.Enabled = true;
                    this.txUserName.Enabled = true;
                    this.groupLogin.Visible = true;
                    if (!cn.IsLocalComputer)
                        this.txServerAddress.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Maps the selected item's Index to a connection: a given connection is taken from
        /// Connections, and each template case builds a new ConnectionInfo with defaults for its
        /// provider.
        /// </summary>
        private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_initStatus)
                return;

            var cbox = (ComboBox)sender;
            var item = (ComboBoxItem)cbox.SelectedItem;
            switch (item.Index)
            {
                case (int)eAssistAction.GivenConnection:
                    // Relies on the combo box and Connections having the same order, which Load
                    // and Delete maintain.
                    _currentConnection = Connections[cbox.SelectedIndex];
                    break;
                case (int)eAssistAction.SqlCe4Local:
                    // The port is set even though it is hidden for this provider. This keeps the
                    // port text numeric, so the OK check passes.
                    _currentConnection = new ConnectionInfo("SQLCE4", "SQLCE 4.0", "127.0.0.1", 1443)
                    {
                        Path2Db = Path.Combine(Settings.GetZenneliaRootPathLm(), "FBData"),
                        DbFileExtension = ".4.CE"
                    };
                    break;
                case (int)eAssistAction.SqlCeLocal:
                    _currentConnection = new ConnectionInfo("SQLCE", "SQLCE 3.5", "127.0.0.1", 1443)
                    {
                        Path2Db = Path.Combine(Settings.GetZenneliaRootPathLm(), "FBData"),
                        DbFileExtension = ".CE"
                    };
                    break;
                case (int)eAssistAction.FirebirdExtern:
                    // The server address is left null, so the user must type it. Path2Db names an
                    // alias instead of a file path here.
                    _currentConnection = new ConnectionInfo("Firebird", item.Description, null, 3050)
                    {
                        User = "sysdba",
                        Password = "masterkey",
                        Path2Db = "FRILODATABASE",
                        UseAlias = true
                    };
                    break;
                case (int)eAssistAction.FirebirdExtern4:
                    _currentConnection = new ConnectionInfo("Firebird4", item.Description, null, 3050)
                    {
                        User = "sysdba",
                        Password = "masterkey",
                        Path2Db = "FRILODATABASE",
                        UseAlias = true
                    };
                    break;
                case (int)eAssistAction.FirebirdLocal:
                    _currentConnection = new ConnectionInfo("Firebird", item.Description, "127.0.0.1", 3050)
                    {
                        Path2Db = Path.Combine(Settings.GetZenneliaRootPathLm(), "FBData"),
                        DbFileExtension = ".FFD",
                        User = "sysdba",
                        Password = "masterkey"
                    };
                    break;
                case (int)eAssistAction.MsSqlExternal:
                    _currentConnection = new ConnectionInfo("MSSQL", item.Description, null, 1433)
                    {
                        Path2Db = "FRILODATABASE",
                        UseAlias = true
                    };
                    break;
                case (int)eAssistAction.SQLite:
                    _currentConnection = new ConnectionInfo(true);
                    break;
                case (int)eAssistAction.MysqlExtern:
                    _currentConnection = new ConnectionInfo("MYSQL", item.Description, null, 3306)
                    {
                        Path2Db = "FRILODATABASE",
                        UseAlias = true
                    };
                    break;
                case (int)eAssistAction.mariaDB:
                    _currentConnection = new ConnectionInfo("MariaDB", item.Description, null, 3306)
                    {
                        Path2Db = "FRILODATABASE",
                        UseAlias = true
                    };
                    break;
                // Selecting a heading moves to index 0. That assignment raises this handler again,
                // reaches the default case and clears the inputs. The outer call then finishes
                // with a null connection too.
                case 100: // headline server selection
                case 200:
                    cbConnections.SelectedIndex = 0;
                    _currentConnection = null;
                    break;
                default:
                    _currentConnection = null;
                    break;
            }

            // Delete is offered only in edit mode, and only for a connection that the active
            // database uses neither as its main connection nor as its alternate. With no active
            // database, any selected connection can be deleted.
            this._btnDelete.Visible = this._editMode && this._currentConnection!=null && (this.ActiveDatabase==null || (this.ActiveDatabase.ConnectionGuid != _currentConnection.Guid && this.ActiveDatabase.AlternateConnectionGuid != _currentConnection.Guid));
            this.SetDialogValues(_currentConnection);
        }

        /// <summary>
        /// Copies the connection into the inputs after setting their enabled state; for null, only
        /// the reset is done. The database folder group changes its caption and hides the folder
        /// picker when the connection is not on the local computer.
        /// </summary>
        private void SetDialogValues(ConnectionInfo server)
        {
            this.EnableInputOnConnection(server);

            if (server == null)
                return;

            this.txServerType.Text = server.Provider;
            this.txPublicName.Text = server.PublicName;
            this.txServerAddress.Text = server.ServerName;
            this.txUserName.Text = server.User;
            this.txPassword.Text = server.Password;
            this.txServiceDefinition.Text = server.ServiceName;
            this.txDatabaseFolder.Text = server.Path2Db;
            this.txServerPort.Text = Convert.ToString(server.Port);
            this.groupDatabaseFolder.Text = _currentConnection.IsLocalComputer ? Resources.LocalDbDir : Resources.AliasActive;
            this.lbDatabasefolder.Text = _currentConnection.IsLocalComputer ? Resources.DbFolder : Resources.SeeTooltipAndKontextMenuAccordingToDbName;
            this.txDatabaseFolder.Visible = _currentConnection.IsLocalComputer;
            this._btnSelectPath.Visible = _currentConnection.IsLocalComputer;
        }
        /// <summary>
        /// Validates in order: a connection must be selected, the address must be filled if
        /// editable, and the port must parse. A bad port only focuses the box, with no message.
        /// </summary>
        private async void cmdOK_Click(object sender, EventArgs e)
        {
            if (_currentConnection == null)
            {
                MessageBox.Show(Resources.NoConnectionSelected);
                return;
            }

            if (txServerAddress.Enabled && string.IsNullOrEmpty(txServerAddress.Text))
            {
                txServerAddress.Focus();
                MessageBox.Show(Resources.ServerAdressMissing);
                return;
            }
            int port;
            if (!int.TryParse(txServerPort.Text, out port))
            {
                txServerPort.Focus();
                return;
            }
            if (!_editMode)
            {
                // Add mode only: finds the connection used by the application database.
                // SingleOrDefault throws if more than one connection has that Guid.
                var connectionsDatabases = XmlFunctions.ReadConnectionsAndDatabasesFromXml();
                var connections = connectionsDatabases.Item1;
                var databases = connectionsDatabases.Item2;
                var frilodb = connections.SingleOrDefault(c => c.Guid == CommonFunctions.GetZenneliaDb(databases).ConnectionGuid);

                // Migration is offered only when moving from a SQLCE4 application database to a
                // new SQLite connection.
                if (_currentConnection.Provider == "sqlite" && frilodb != null && frilodb.Provider == "SQLCE4")
                {
                    if (MessageBox.Show(Resources.MigrateProjects, Resources.Migrate_Projects_Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        _loadingWindow.Visible = true;
                        _loadingWindow.LoadingText = Resources.PleaseWait;
                        // The import runs on a worker thread. Because of the await, the lines
                        // after it resume on the UI thread, so they can hide the loading window.
                        await Task.Run(() =>
                        {
                            var dbConnections = new DbConnections();
                            dbConnections.Init();
                            foreach (var dbType in dbConnections.DbTypes)
                            {
                                foreach (var db in dbType.Dbs)
                                {
                                    // Database types with no registered database are skipped. Both
                                    // providers share the same default project folder, and each
                                    // type imports its databases after all of them have source and
                                    // target providers.
                                    var dbI = RalvizoProviderFactory.GetDatabases(db.DbType).FirstOrDefault();
                                    if (dbI != null)
                                    {
                                        var fromConnectionInfo = new FLConnection { ServerName = frilodb.ServerName, PublicName = frilodb.PublicName, Path2Db = frilodb.Path2Db, DbFileExtension = frilodb.DbFileExtension, Provider = frilodb.Provider, ProjectFolderPath = Path.Combine(Settings.GetZenneliaRootPathLm(), Settings.GetZenneliaProjectsDefault()) };
                                        db.FromProvider = RalvizoProviderFactory.NewProvider(fromConnectionInfo, dbI);
                                        var toConnectionInfo = new FLConnection { ServerName = _currentConnection.ServerName, PublicName = _currentConnection.PublicName, Path2Db = _currentConnection.Path2Db, DbFileExtension = _currentConnection.DbFileExtension, Provider = _currentConnection.Provider, ProjectFolderPath = Path.Combine(Settings.GetZenneliaRootPathLm(), Settings.GetZenneliaProjectsDefault()) };
                                        db.ToProvider = RalvizoProviderFactory.NewProvider(toConnectionInfo, dbI);
                                    }
                                }
                                // Runs once per database type, after the inner loop has set
                                // providers for every database of that type.
                                dbType.ImportDbs();
                            }
                        });
                        ApplyConnectionToAllDatabases = true;
                        _loadingWindow.Visible = false;
                    }
                }
            }

            // Before accepting SQLCE4, ensures its runtime is installed. If the installer file is
            // missing locally, it is downloaded from the add-on path, and the dialog stops if the
            // file still does not exist. The installer taken from the zip is run, and the code
            // waits for it to finish.
            if (_currentConnection.Provider == "SQLCE4")
            {
                var components = new RuntimeComponents(Release.GetInstalledReleaseName(), Directories.GetInstalledReleaseFolder());
                if (!components.IsSQlCEProviderInstalled(out IComponent runtime))
                {
                    // No known runtime component means it cannot be installed, so the dialog
                    // refuses the connection.
                    if (runtime == null)
                    {
                        MessageBox.Show(Resources.CeNotInstalled);
                        return;
                    }

                    _loadingWindow.LoadingText = Resources.InstallProvider;
                    _loadingWindow.Visible = true;
                    var file = runtime.GetLocalFile();
                    if (!File.Exists(file))
                    {
                        var addonPath = Common.WebAddressCombine(DownloadFunctions.GetDownLoadAddress(), "ZenneliaAddon");
                        DownloadFunctions.FileDownload(Common.WebAddressCombine(addonPath, runtime.InstallObject), file);
                        if (!File.Exists(file))
                        {
                            MessageBox.Show(Resources.CeCouldntBeInstalled);
                            return;
                        }
                    }
                    Process.Start(components.GetInstallFileFromZip(file))?.WaitForExit();
                    _loadingWindow.Visible = false;
                }
            }

            // The inputs overwrite the preset values, including those in disabled boxes, which
            // still hold what SetDialogValues put there.
            NewConnection = _currentConnection;
            NewConnection.PublicName = txPublicName.Text;
            NewConnection.ServerName = txServerAddress.Text;
            NewConnection.ServiceName = txServiceDefinition.Text;
            NewConnection.User = txUserName.Text;
            NewConnection.Password = txPassword.Text;
            NewConnection.Path2Db = txDatabaseFolder.Text;
            // port is the value parsed and checked earlier in this method.
            NewConnection.Port = port;

            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Only an answer of No aborts. On Yes, the matching item is removed from both the combo
        /// box and Connections, keeping their orders aligned, and the deletion is then persisted to
        /// XML.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Resources.DeleteConnectionConfirmation, "", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                return;

            ComboBoxItem itemToDelete = null;
            foreach (ComboBoxItem i in cbConnections.Items)
            {
                // Every item has a ConnectionInfo Tag here, because Delete is only visible in edit
                // mode, where all items are given connections.
                var conn = (ConnectionInfo)i.Tag;
                if (conn.Guid == this._currentConnection.Guid)
                {
                    itemToDelete = i;
                    Connections.Remove(conn);
                }
            }
            if (itemToDelete != null)
                this.cbConnections.Items.Remove(itemToDelete);

            XmlFunctions.DeleteConnection(this._currentConnection.Guid, this, false);
            // Selecting index 0 runs the selection handler, which refreshes the inputs and the
            // Delete button for the new first connection.
            if (this.cbConnections.Items.Count > 0)
                this.cbConnections.SelectedIndex = 0;
            else
            {
                this._currentConnection = null;
                this._btnDelete.Visible = false;
                this.SetDialogValues(null);
            }
        }

        /// <summary>
        /// The database folder box is read-only, so this is the only way to change it; a folder
        /// rejected by IsValidWorkdingDir leaves the text unchanged.
        /// </summary>
        private void _btnSelectPath_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    if (!Directories.IsValidWorkdingDir(fbd.SelectedPath))
                    {
                        MessageBox.Show(Resources.OnlyFixedDrivesCanBeUsed);
                        return;
                    }
                    this.txDatabaseFolder.Text = fbd.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Owner drawing shows heading and indent levels by Index. Items with Index 100 or more are
        /// bold and indented 5 pixels. Other items with Index above 0 are indented 20 pixels. Index
        /// 0 is not indented. The indent is applied only while the list is dropped down, so the
        /// closed box shows the text flush left.
        /// </summary>
        private void cbConnections_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw, for example when the box is empty.
            if (e.Index == -1)
                return;

            var ctrl = (ComboBox)sender;
            using (var brush = new SolidBrush(e.ForeColor))
            {
                var item = ((ComboBoxItem)ctrl.Items[e.Index]);
                var txtArea = e.Bounds;
                var txtFont = e.Font;

                if (item.Index >= 100)
                {
                    // A new Font is created for each bold item drawn and is not disposed here.
                    txtFont = new Font(txtFont, FontStyle.Bold);
                    txtArea.X = txtArea.X + (ctrl.DroppedDown ? 5 : 0);
                }
                else if (item.Index > 0)
                    txtArea.X = txtArea.X + (ctrl.DroppedDown ? 20 : 0);

                e.DrawBackground();
                TextRenderer.DrawText(e.Graphics, item.Description, txtFont, txtArea, brush.Color, TextFormatFlags.VerticalCenter);
                e.DrawFocusRectangle();
            }
        }

        #endregion

        #region Windows forms controlls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox cbConnections;
        private System.Windows.Forms.TextBox txPublicName;
        private System.Windows.Forms.TextBox txServerAddress;
        private System.Windows.Forms.TextBox txUserName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label _lblAddress;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txPassword;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txServiceDefinition;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupLogin;
        private System.Windows.Forms.GroupBox groupBoxServiceName;
        private System.Windows.Forms.GroupBox groupBoxServer;
        private System.Windows.Forms.GroupBox groupDatabaseFolder;
        private System.Windows.Forms.TextBox txServerType;
        private System.Windows.Forms.TextBox txDatabaseFolder;
        private System.Windows.Forms.Label lbDatabasefolder;
        private System.Windows.Forms.Label _lblPort;
        private System.Windows.Forms.TextBox txServerPort;
        private SelroVo.Controls.ZenneliaButton cmdCancel;
        private SelroVo.Controls.ZenneliaButton cmdOK;
        private SelroVo.Controls.ZenneliaButton _btnDelete;
        private SelroVo.Controls.ZenneliaButton _btnSelectPath;
        private SelroVo.Controls.LoadingWindow _loadingWindow;

        /// <summary>
        /// Releases components created by the designer along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies the localized resource values and wires the event
        /// handlers. The combo box is an owner-drawn drop-down list, so all its text comes from
        /// DrawItem. The folder box is read-only, and Load triggers the initial fill.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddEditConnection));
            this.cbConnections = new System.Windows.Forms.ComboBox();
            this.txPublicName = new System.Windows.Forms.TextBox();
            this.txServerAddress = new System.Windows.Forms.TextBox();
            this.txUserName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._lblAddress = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txPassword = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txServiceDefinition = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupLogin = new System.Windows.Forms.GroupBox();
            this.groupBoxServiceName = new System.Windows.Forms.GroupBox();
            this.groupBoxServer = new System.Windows.Forms.GroupBox();
            this._lblPort = new System.Windows.Forms.Label();
            this.txServerPort = new System.Windows.Forms.TextBox();
            this.txServerType = new System.Windows.Forms.TextBox();
            this.groupDatabaseFolder = new System.Windows.Forms.GroupBox();
            this._btnSelectPath = new SelroVo.Controls.ZenneliaButton();
            this.txDatabaseFolder = new System.Windows.Forms.TextBox();
            this.lbDatabasefolder = new System.Windows.Forms.Label();
            this.cmdCancel = new SelroVo.Controls.ZenneliaButton();
            this.cmdOK = new SelroVo.Controls.ZenneliaButton();
            this._btnDelete = new SelroVo.Controls.ZenneliaButton();
            this._loadingWindow = new SelroVo.Controls.LoadingWindow();
            this.groupLogin.SuspendLayout();
            this.groupBoxServiceName.SuspendLayout();
            this.groupBoxServer.SuspendLayout();
            this.groupDatabaseFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbConnections
            // 
            resources.ApplyResources(this.cbConnections, "cbConnections");
            this.cbConnections.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbConnections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConnections.FormattingEnabled = true;
            this.cbConnections.Name = "cbConnections";
            this.cbConnections.TabStop = false;
            this.cbConnections.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbConnections_DrawItem);
            this.cbConnections.SelectedIndexChanged += new System.EventHandler(this.cbConnection_SelectedIndexChanged);
            // 
            // txPublicName
            // 
            resources.ApplyResources(this.txPublicName, "txPublicName");
            this.txPublicName.Name = "txPublicName";
            // 
            // txServerAddress
            // 
            resources.ApplyResources(this.txServerAddress, "txServerAddress");
            this.txServerAddress.Name = "txServerAddress";
            // 
            // txUserName
            // 
            resources.ApplyResources(this.txUserName, "txUserName");
            this.txUserName.Name = "txUserName";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _lblAddress
            // 
            resources.ApplyResources(this._lblAddress, "_lblAddress");
            this._lblAddress.Name = "_lblAddress";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txPassword
            // 
            resources.ApplyResources(this.txPassword, "txPassword");
            this.txPassword.Name = "txPassword";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // txServiceDefinition
            // 
            resources.ApplyResources(this.txServiceDefinition, "txServiceDefinition");
            this.txServiceDefinition.Name = "txServiceDefinition";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // groupLogin
            // 
            resources.ApplyResources(this.groupLogin, "groupLogin");
            this.groupLogin.Controls.Add(this.txPassword);
            this.groupLogin.Controls.Add(this.txUserName);
            this.groupLogin.Controls.Add(this.label4);
            this.groupLogin.Controls.Add(this.label5);
            this.groupLogin.Name = "groupLogin";
            this.groupLogin.TabStop = false;
            // 
            // groupBoxServiceName
            // 
            resources.ApplyResources(this.groupBoxServiceName, "groupBoxServiceName");
            this.groupBoxServiceName.Controls.Add(this.txServiceDefinition);
            this.groupBoxServiceName.Controls.Add(this.label7);
            this.groupBoxServiceName.Name = "groupBoxServiceName";
            this.groupBoxServiceName.TabStop = false;
            // 
            // groupBoxServer
            // 
            resources.ApplyResources(this.groupBoxServer, "groupBoxServer");
            this.groupBoxServer.Controls.Add(this._lblPort);
            this.groupBoxServer.Controls.Add(this.txServerPort);
            this.groupBoxServer.Controls.Add(this.txServerType);
            this.groupBoxServer.Controls.Add(this._lblAddress);
            this.groupBoxServer.Controls.Add(this.label2);
            this.groupBoxServer.Controls.Add(this.label1);
            this.groupBoxServer.Controls.Add(this.txServerAddress);
            this.groupBoxServer.Controls.Add(this.txPublicName);
            this.groupBoxServer.Name = "groupBoxServer";
            this.groupBoxServer.TabStop = false;
            // 
            // _lblPort
            // 
            resources.ApplyResources(this._lblPort, "_lblPort");
            this._lblPort.Name = "_lblPort";
            // 
            // txServerPort
            // 
            resources.ApplyResources(this.txServerPort, "txServerPort");
            this.txServerPort.Name = "txServerPort";
            // 
            // txServerType
            // 
            resources.ApplyResources(this.txServerType, "txServerType");
            this.txServerType.Name = "txServerType";
            // 
            // groupDatabaseFolder
            // 
            resources.ApplyResources(this.groupDatabaseFolder, "groupDatabaseFolder");
            this.groupDatabaseFolder.Controls.Add(this._btnSelectPath);
            this.groupDatabaseFolder.Controls.Add(this.txDatabaseFolder);
            this.groupDatabaseFolder.Controls.Add(this.lbDatabasefolder);
            this.groupDatabaseFolder.Name = "groupDatabaseFolder";
            this.groupDatabaseFolder.TabStop = false;
            // 
            // _btnSelectPath
            // 
            this._btnSelectPath.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this._btnSelectPath, "_btnSelectPath");
            this._btnSelectPath.ForeColor = System.Drawing.Color.White;
            this._btnSelectPath.Name = "_btnSelectPath";
            this._btnSelectPath.TabStop = false;
            this._btnSelectPath.UseVisualStyleBackColor = true;
            this._btnSelectPath.Click += new System.EventHandler(this._btnSelectPath_Click);
            // 
            // txDatabaseFolder
            // 
            resources.ApplyResources(this.txDatabaseFolder, "txDatabaseFolder");
            this.txDatabaseFolder.BackColor = System.Drawing.Color.White;
            this.txDatabaseFolder.Name = "txDatabaseFolder";
            this.txDatabaseFolder.ReadOnly = true;
            // 
            // lbDatabasefolder
            // 
            resources.ApplyResources(this.lbDatabasefolder, "lbDatabasefolder");
            this.lbDatabasefolder.Name = "lbDatabasefolder";
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.cmdCancel.ForeColor = System.Drawing.Color.White;
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this.cmdOK.ForeColor = System.Drawing.Color.White;
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // _btnDelete
            // 
            resources.ApplyResources(this._btnDelete, "_btnDelete");
            this._btnDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            this._btnDelete.ForeColor = System.Drawing.Color.White;
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.UseVisualStyleBackColor = true;
            this._btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // _loadingWindow
            // 
            this._loadingWindow.BackColor = System.Drawing.Color.White;
            this._loadingWindow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._loadingWindow.Loading = true;
            this._loadingWindow.LoadingText = "Ausgewählter Provider wird installiert...";
            resources.ApplyResources(this._loadingWindow, "_loadingWindow");
            this._loadingWindow.Name = "_loadingWindow";
            // 
            // AddEditConnection
            // 
            this.AcceptButton = this.cmdOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._loadingWindow);
            this.Controls.Add(this._btnDelete);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.groupBoxServer);
            this.Controls.Add(this.groupBoxServiceName);
            this.Controls.Add(this.groupLogin);
            this.Controls.Add(this.cbConnections);
            this.Controls.Add(this.groupDatabaseFolder);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddEditConnection";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.ConnectionEdit_Load);
            this.groupLogin.ResumeLayout(false);
            this.groupLogin.PerformLayout();
            this.groupBoxServiceName.ResumeLayout(false);
            this.groupBoxServiceName.PerformLayout();
            this.groupBoxServer.ResumeLayout(false);
            this.groupBoxServer.PerformLayout();
            this.groupDatabaseFolder.ResumeLayout(false);
            this.groupDatabaseFolder.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
