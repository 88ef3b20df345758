/*
 * Shows the rows of the ProjectFolders table in a grid, lets the user change server and share
 * values, writes changed rows back, deletes entries and their folders, and checks whether each
 * folder exists. On Load a provider is created and Showdata binds the grid to a query that returns
 * server, share and path twice: once as editable columns and once as hidden *FromDB copies of the
 * loaded values. Comparing the two sets is how changes are found, and the save button is enabled
 * from that comparison. The folder check can run on a worker task and reports back through two
 * private events whose handlers switch to the UI thread with Invoke. The _showCompleted flag
 * decides whether the completion message is shown.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Controls;
using SelroVo.Database;
using SelroVo.Helper;
using SelroVo.IO;
using SelroVo.Properties;
using JALDERO.DB.Interface;
using SelroVo.Controls.DataGridView;
using System.Threading.Tasks;
namespace SelroVo.Dialogs
{
    public partial class DatabaseContent : Form
    {
        /// <summary>
        /// The *FromDb names must match the aliases in GetProjectFolderTable. Those columns keep
        /// the values as loaded, and CheckRowForChanges compares them with the visible Server,
        /// Share and Folderpath columns.
        /// </summary>
        private const string ColServerFromDb = "ServerFromDB";

        private const string ColShareFromDb = "ShareFromDB";

        private const string ColFolderPathFromDb = "FolderPathFromDB";

        private const string ColExist = "exist";

        /// <summary>
        /// Holds the gid key, which the DELETE and UPDATE statements use in their WHERE clauses.
        /// </summary>
        private const string ColGuidFromDb = "guid";

        private const string ColFolderName = "Foldername";

        private const string ColServer = "Server";

        private const string ColShare = "Share";

        private const string ColFolderPath = "Folderpath";

        /// <summary>
        /// Only the UPDATE statement uses this constant; the SELECT and the DELETE write the table
        /// name directly.
        /// </summary>
        private const string TableNameProjectFolders = "ProjectFolders";

        /// <summary>
        /// Set in the Load handler and used for the DELETE and UPDATE commands. The read in
        /// GetProjectFolderTable goes through CommonFunctions.GetCurrentProvider instead.
        /// </summary>
        private IRalvizoProvider _provider;

        /// <summary>
        /// Set only by the folder-check menu item and cleared by CheckCompleted. A check started by
        /// the user ends with a message box; the check that UpdateValuesFromChanges runs after a
        /// cell edit does not.
        /// </summary>
        private bool _showCompleted;

        /// <summary>
        /// Both events are raised by CheckPathSettings, which may run on a worker thread, so their
        /// handlers must marshal to the UI thread.
        /// </summary>
        private event EventHandler<CheckCompletedArgs> FolderCheckCompleted;

        private event EventHandler<CheckProgressArgs> FolderCheckProgress;
        public DatabaseContent()
        {
            InitializeComponent();

            // Subscribed in the constructor so the handlers are in place before any check can
            // start.
            FolderCheckCompleted += CheckCompleted;

            FolderCheckProgress += CheckProgress;
        }

        private void UpdateDatabase_Load(object sender, EventArgs e)
        {
            // Because the provider is created here, DeleteFromDb and ChangeServerName only work
            // once the form has loaded.
            _provider = RalvizoProviderFactory.Create();

            Showdata();
        }

        private void Showdata()
        {
            // Rebinding to a new query result drops any unsaved edits in the visible columns and
            // resets the *FromDB copies to what the database now holds.
            DGVData.DataSource = GetProjectFolderTable();

            //Set Header Names
            GridFunctions.SetColumnHeader(DGVData, ColServer, Resources.Server);
            GridFunctions.SetColumnHeader(DGVData, ColShare, Resources.Share);
            GridFunctions.SetColumnHeader(DGVData, ColExist, Resources.Exist);
            GridFunctions.SetColumnHeader(DGVData, ColFolderName, Resources.Name);
            GridFunctions.SetColumnHeader(DGVData, ColFolderPath, Resources.Path);

            //hidden Fields
            GridFunctions.SetColumnVisible(DGVData, ColServerFromDb, false);
            // The columns stay in the bound table even when hidden, so CheckRowForChanges and
            // UpdateValuesFromChanges can still read them.
            GridFunctions.SetColumnVisible(DGVData, ColShareFromDb, false);
            GridFunctions.SetColumnVisible(DGVData, ColFolderPathFromDb, false);
            GridFunctions.SetColumnVisible(DGVData, ColGuidFromDb, false);

            // Resets editing to programmatic after each reload. CellClick switches to EditOnF2, so
            // the user must click a cell again before F2 starts an edit.
            DGVData.EditMode = DataGridViewEditMode.EditProgrammatically;

            //Set Header Names
            GridFunctions.SetColumnHeader(DGVData, ColServerFromDb, Resources.frmEditDatabase_Server);
            GridFunctions.SetColumnHeader(DGVData, ColShareFromDb, Resources.frmEditDatabase_Share);
            GridFunctions.SetColumnHeader(DGVData, ColFolderPathFromDb, Resources.frmEditDatabase_Path);

            DGVData.AutoResizeColumns();

            // After a reload every visible value equals its *FromDB copy, so there is nothing to
            // save yet.
            CmdChangeServerName.Enabled = false;

            // Index 4 is the fifth column in the SELECT order (Server, Share, exist, Foldername,
            // Folderpath), so the Folderpath column fills the remaining width.
            StretchLastColumn(DGVData, 4);
        }

        public static void StretchLastColumn(DataGridView view, int index = -1)
        {
            // With the default -1 the last column is used; for example, 9 columns give index 8.
            // Any other value is used as given, and an index out of range makes the Columns
            // indexer throw.
            var indexToStretch = index == -1 ? view.Columns.Count - 1 : index;
            view.Columns[indexToStretch].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private DataTable GetProjectFolderTable()
        {
            var sqlCmd = "SELECT";
            sqlCmd += " machine as Server";
            sqlCmd += ",share as Share";
            // The literal '??' is only a placeholder; the loop further down overwrites exist for
            // every row.
            sqlCmd += ",'??' as exist";
            sqlCmd += ",name as Foldername";
            sqlCmd += ",path as Folderpath";
            sqlCmd += ",machine as ServerFromDB";
            sqlCmd += ",share as ShareFromDB";
            sqlCmd += ",path as FolderPathFromDB";
            sqlCmd += ",gid as guid";
            sqlCmd += " FROM ProjectFolders";

            var dt = CommonFunctions.GetCurrentProvider().GetTableListSelect(sqlCmd);

            //Remove local directories and the admin share
            if (chkSkipLocalServer.Checked)
            {
                // Shares containing ':' (a drive such as D:) or '$' (an administrative share such
                // as C$) are removed when the checkbox is ticked.
                foreach (DataRow row in dt.Rows)
                {
                    if (row[ColShare].ToString().Contains(":") || row[ColShare].ToString().Contains("$"))
                    {
                        row.Delete();
                    }
                }

                // Commits the deletions so the next loop only sees the kept rows; writing to a row
                // still marked Deleted would throw.
                dt.AcceptChanges();
            }

            // Builds each row's path and records whether it exists. For example, share "D:" with
            // path "Projects\A" gives "D:\Projects\A", and server "srv1" with share "data" and
            // path "p" gives "\\srv1\data\p". Any exception marks the row "???". Unlike
            // GetFullPath, local drives here are not limited to the current machine.
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    var licenseServer = row[ColServer].ToString();
                    var licenseShare = row[ColShare].ToString();
                    var licenseFolderpath = row[ColFolderPath].ToString();

                    string path;
                    if (licenseShare.Contains(":"))
                    {//c$
                        path = Path.Combine(licenseShare + "\\", licenseFolderpath);
                    }
                    else
                    {
                        path = "\\\\" + licenseServer + "\\" + licenseShare + "\\" + licenseFolderpath;
                    }

                    if (Directory.Exists(path))
                    {
                        row[ColExist] = Resources.Yes;
                    }
                    else
                    {
                        row[ColExist] = Resources.No;
                    }
                }
                catch
                {
                    row[ColExist] = "???";
                }
            }
            return dt;
        }

        public class CheckCompletedArgs
        {
            /// <summary>
            /// Text shown in a message box when the check ends, if _showCompleted is set.
            /// </summary>
            public string Message;

            public CheckCompletedArgs(string message)
            {
                Message = message;
            }
        }

        public class CheckProgressArgs
        {
            /// <summary>
            /// Grid row index whose exist cell receives Status.
            /// </summary>
            public int RowIndex;

            public string Status;

            public CheckProgressArgs(string status, int rowIndex)
            {
                RowIndex = rowIndex;
                Status = status;
            }
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has run the delegate. It shows the
        /// message once, clears the flag, and enables the save button only if some row still
        /// differs from its database copy.
        /// </summary>
        public void CheckCompleted(object sender, CheckCompletedArgs e)
        {
            // we need to update the UI through the UI thread
            Invoke(new MethodInvoker(() =>
            {
                if (_showCompleted)
                    MessageBox.Show(this, e.Message);

                _showCompleted = false;

                CmdChangeServerName.Enabled = UpdateRequired();
            }));
        }

        public void CheckProgress(object sender, CheckProgressArgs e)
        {
            // update the status cell (in the UI thread to avoid cross-thread exceptions)
            Invoke(new MethodInvoker(() =>
            {
                // Because Invoke is synchronous, each row's status is written before the worker
                // moves on to the next row.
                DGVData.Rows[e.RowIndex].Cells[ColExist].Value = e.Status;
            }));
        }

        /// <summary>
        /// Alle Projekte durchgehen und Pfad anzeigen. Aber auch ob er existiert.
        /// </summary>
        private void CheckPathSettings()
        {
            // Reads the current grid values, including unsaved edits, so the check reflects paths
            // as they are being edited. A null path, for example a local drive belonging to
            // another machine, gives "No", because Directory.Exists returns false for null. "??"
            // remains only if an exception occurs.
            foreach (DataGridViewRow row in DGVData.Rows)
            {
                var path = GetFullPath(row, true);

                var status = "??";
                try
                {
                    status = Directory.Exists(path) ? Resources.Yes : Resources.No;
                }
                catch
                {
                    // ignored
                }

                FolderCheckProgress?.Invoke(this, new CheckProgressArgs(status, row.Index));
            }

            // Raised once, after every row has reported its status.
            FolderCheckCompleted?.Invoke(this, new CheckCompletedArgs(Resources.FolderCheckCompleted));
        }

        private static string GetFullPath(DataGridViewRow row, bool checkMachineName)
        {
            // Returns null when the server cell holds null; callers pass that on to
            // Directory.Exists or show it as the tooltip.
            if (row.Cells[ColServer].Value == null)
                return null;

            // At most one leading backslash and then at most one leading slash are stripped. For
            // example, server "srv1", share "data" and path "/proj/a" give "\\srv1\data\proj/a",
            // which the final Replace turns into "\\srv1\data\proj\a".
            var server = row.Cells[ColServer].Value.ToString();
            var share = row.Cells[ColShare].Value.ToString();
            var folderpath = row.Cells[ColFolderPath].Value.ToString();

            //Backslashes am Anfang des Pfads entfernen.
            if (folderpath.StartsWith("\\"))
                folderpath = folderpath.Substring(1);

            //Slashes am Anfang des Pfads entfernen.
            if (folderpath.StartsWith("/"))
                folderpath = folderpath.Substring(1);

            string fullpath;
            if (share.Contains(":"))
            {
                // For a drive share such as "D:", the path only means something on the machine it
                // was stored for. With the check on, a server name different from
                // Environment.MachineName (an exact, case-sensitive comparison) gives null.
                if (checkMachineName)
                {
                    if (server != Environment.MachineName)
                        return null;
                }

                fullpath = share + "\\" + folderpath;
            }
            else
            {
                fullpath = $"\\\\{server}\\{share}\\{folderpath}";
            }

            // Slashes im Dateipfad werden durch Backslashes ersetzt, so wie es in dem Filedialog ist.
            fullpath = fullpath.Replace("/", "\\");

            return fullpath;
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so that O'Neil becomes O''Neil inside a quoted SQL literal.
            // Null stays null and interpolates as an empty string.
            return value?.Replace("'", "''");
        }

        private void DeleteFromDb()
        {
            // Does nothing if there is no current row or if the user answers No to the first
            // prompt.
            if (DGVData.CurrentRow == null)
                return;

            if (MessageBox.Show(this, Resources.frmEditDatabase_DeleteFromDatabase1 + Environment.NewLine + Resources.frmEditDatabase_DeleteFromDatabase2, Resources.Acknowledge, MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            // Collects distinct row indexes from all selected cells, so several selected cells in
            // one row still delete that row only once. The rows are gathered into a list before
            // anything is deleted.
            var selectedRowIndexes = DGVData.SelectedCells.Cast<DataGridViewCell>()
                .Select(c => c.RowIndex)
                .Distinct();

            var selectedRows = DGVData.Rows.Cast<DataGridViewRow>()
                    .Where(c => selectedRowIndexes.Contains(c.Index))
                    .ToList();

            foreach (var selectedRow in selectedRows)
            {
                var projectGuid = selectedRow.Cells[ColGuidFromDb].Value.ToString();
                var path = GetFullPath(selectedRow, true);

                // The database entry is removed before any question about the disk. Declining a
                // later prompt therefore only keeps the folder; the entry is already gone.
                var sqlCmd = $"DELETE FROM ProjectFolders WHERE gid='{EscapeSql(projectGuid)}'";

                _provider.ExecuteCommand(sqlCmd);

                try
                {
                    // A null or missing path skips the disk step. The folder is only removed after
                    // three separate confirmations.
                    if (!Directory.Exists(path))
                        continue;

                    if (MessageBox.Show(this, Resources.frmEditDatabase_DeleteDataFromDisk + Environment.NewLine + path, Resources.Acknowledge, MessageBoxButtons.OKCancel) != DialogResult.OK)
                        continue;

                    if (MessageBox.Show(this, Resources.frmEditDatabase_DeleteReally + Environment.NewLine + path, Resources.Acknowledge, MessageBoxButtons.YesNo) != DialogResult.Yes)
                        continue;

                    if (MessageBox.Show(this, string.Format(Resources.DeleteProjectFolderMessage, path), Resources.Acknowledge, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        Directories.DeleteDirectory(path);
                }
                catch (Exception ex)
                {
                    // An exception is shown and the loop carries on with the remaining rows.
                    MessageBox.Show(ex.Message);
                }
            }

            // Reloads so the deleted entries disappear from the grid.
            Showdata();
        }

        private void ChangeServerName()
        {
            var successfullyChanged = false;

            foreach (DataGridViewRow row in DGVData.Rows)
            {
                // Writes back only rows whose visible server, share or path differs from the
                // loaded copy.
                if (CheckRowForChanges(row))
                {
                    // Fill the new values.
                    var newServerName = row.Cells[ColServer].Value.ToString();
                    var newShareName = row.Cells[ColShare].Value.ToString();
                    // The C# literal "\\\\" is two backslash characters, so "a\\b" with a double
                    // backslash becomes "a/b"; single backslashes are left unchanged.
                    var newFolderPath = row.Cells[ColFolderPath].Value.ToString().Replace("\\\\", "/");
                    var guid = row.Cells[ColGuidFromDb].Value.ToString();

                    var sqlCmd = "Update";
                    sqlCmd += $" {TableNameProjectFolders}";
                    sqlCmd += $" SET machine='{EscapeSql(newServerName)}'";
                    sqlCmd += $" ,share='{EscapeSql(newShareName)}'";
                    sqlCmd += $" ,path='{EscapeSql(newFolderPath)}'";
                    sqlCmd += $" WHERE gid='{EscapeSql(guid)}'";

                    _provider.ExecuteCommand(sqlCmd);

                    successfullyChanged = true;
                }
            }

            // Shown only if at least one row was updated. The reload afterwards aligns the *FromDB
            // copies and disables the button again.
            if (successfullyChanged)
                MessageBox.Show(Resources.frmEditDatabase_MessageOK);

            Showdata();
        }

        private static bool CheckRowForChanges(DataGridViewRow row)
        {
            // Ordinal string comparison, so a change of case alone counts as a change.
            var serverNameValue = row.Cells[ColServer].Value.ToString();
            var serverNameDb = row.Cells[ColServerFromDb].Value.ToString();
            var shareNameValue = row.Cells[ColShare].Value.ToString();
            var shareNameDb = row.Cells[ColShareFromDb].Value.ToString();
            var folderPathValue = row.Cells[ColFolderPath].Value.ToString();
            var folderPathDb = row.Cells[ColFolderPathFromDb].Value.ToString();

            return serverNameValue != serverNameDb ||
                   shareNameValue != shareNameDb ||
                   folderPathValue != folderPathDb;
        }

        /// <summary>
        /// Aktualisiert alte Werte die noch nicht geändert wurden, aber die selbe Original-Zeichenkette wie die bereits neuen Werte haben.
        /// </summary>
        /// <param name="row"></param>
        private void UpdateValuesFromChanges(DataGridViewRow row)
        {
            // Fill the new values.
            var serverNameDb = row.Cells[ColServerFromDb].Value.ToString();
            // After an edit, every other row whose original server equals this row's original
            // server takes this row's current server; the share is handled the same way,
            // independently. For example, if row 0's original "srv1" was edited to "srv2", the
            // other rows loaded with "srv1" also show "srv2". The check then runs on the UI thread
            // itself, so the Invoke calls execute directly; no message appears because
            // _showCompleted is false, but the button state is updated.
            var shareNameDb = row.Cells[ColShareFromDb].Value.ToString();
            var serverNameValue = row.Cells[ColServer].Value.ToString();
            var shareNameValue = row.Cells[ColShare].Value.ToString();

            foreach (DataGridViewRow currentRow in DGVData.Rows)
            {
                if (currentRow.Equals(row))
                    continue;

                var serverNameDbX = currentRow.Cells[ColServerFromDb].Value.ToString();
                var shareNameDbX = currentRow.Cells[ColShareFromDb].Value.ToString();

                if (serverNameDbX == serverNameDb)
                    currentRow.Cells[ColServer].Value = serverNameValue;

                if (shareNameDbX == shareNameDb)
                    currentRow.Cells[ColShare].Value = shareNameValue;
            }

            CheckPathSettings();
        }

        private bool UpdateRequired()
        {
            // True as soon as any row differs from its database copy.
            return DGVData.Rows.Cast<DataGridViewRow>().Any(CheckRowForChanges);
        }

        private void DGVData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking enables F2 editing; DGVData_CellBeginEdit then decides which columns may
            // actually be edited.
            DGVData.EditMode = DataGridViewEditMode.EditOnF2;
        }

        private void DGVData_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Runs after each committed cell edit, which spreads the value to matching rows and
            // rechecks the folders.
            UpdateValuesFromChanges(DGVData.Rows[e.RowIndex]);
        }

        private void DGVData_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Skips the header row (index -1) and any index past the last row.
            if (e.RowIndex < 0 || e.RowIndex > DGVData.Rows.Count - 1)
                return;

            if (DGVData.Columns[e.ColumnIndex].Name == ColFolderPathFromDb)
            {
                // Passes false so local-drive paths are shown even when they belong to another
                // machine.
                e.ToolTipText = GetFullPath(DGVData.Rows[e.RowIndex], false);
            }
        }

        private void CmDeleteFromDB_Click(object sender, EventArgs e)
        {
            DeleteFromDb();
        }

        private void CmShowDataWithExplorer_Click(object sender, EventArgs e)
        {
            //Aktuelle Datenzeile ermitteln
            var cell = DGVData.CurrentCell;

            if (cell == null)
                return;

            var row = cell.OwningRow;

            // Builds the folder like GetFullPath but without stripping slashes and without the
            // machine check. For example, share "D:" with path "proj/a" gives "D:\proj\a";
            // otherwise the result is "\\server\share" joined with the path.
            var path = row.Cells[ColFolderPath].Value.ToString();
            var server = row.Cells[ColShare].Value.ToString();

            if (server.Contains(':'))
            {
                server += @"\";
                path = path.Replace("/", "\\");
            }
            else
            {
                server = "\\\\" + row.Cells[ColServer].Value + "\\" + server;
            }

            var folder = Path.Combine(server, path);

            ShowFoldersAndFiles(folder);
        }

        private void ShowFoldersAndFiles(string folder)
        {
            string[] directories;
            try
            {
                // An unreachable or missing folder produces a message box instead of the list.
                directories = Directory.GetDirectories(folder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                return;
            }
            var t = new DataTable();
            t.Columns.Add("Projekt");
            t.Columns.Add("GUID");

            // Only the first level of subfolders is scanned, and a folder is listed only if it
            // contains Project.xml.
            foreach (var dir in directories)
            {
                var projXmlFiles = Directory.GetFiles(dir, "Project.xml");
                if (projXmlFiles.Length == 0)
                    continue;

                var lines = File.ReadAllLines(projXmlFiles[0]);

                foreach (var line in lines)
                {
                    if (!line.Contains("<Name>")) continue;

                    // Adding 6 skips the "<Name>" tag. For the line "  <Name>Alpha</Name>", start
                    // points at "A" and the name is "Alpha". If the closing tag is not on the same
                    // line, end is -1 and the whole line is used. Only the first line containing
                    // <Name> counts, and the GUID column takes the subfolder's name.
                    var start = line.IndexOf("<Name>", StringComparison.Ordinal) + 6;
                    var end = line.IndexOf("</Name>", StringComparison.Ordinal);

                    var projectName = line;
                    if (end > start)
                        projectName = line.Substring(start, end - start);

                    t.Rows.Add(projectName, Path.GetFileName(dir));

                    break;
                }
            }

            // The collected table is handed over through ShowGrid's dt field and shown modally.
            var dataFromFolderForm = new ShowGrid() { dt = t };

            dataFromFolderForm.ShowDialog(this);
        }

        private void CmdChangeServerName_Click(object sender, EventArgs e)
        {
            ChangeServerName();
        }

        private void cmChangeServerName_Click(object sender, EventArgs e)
        {
            if (DGVData.CurrentCell == null)
                return;

            // The server of the current row is used as the value to search for.
            var currentServerName = DGVData.CurrentCell.OwningRow.Cells[ColServer].Value.ToString();
            UpdateServerNameForAllProjects(currentServerName);
        }

        /// <summary>
        /// Aktualisiert den Servernamen für alle gefunden Projekte, so dass man nachher den Server wechseln kann.
        /// </summary>
        private void UpdateServerNameForAllProjects(string currentServerName)
        {
            //Abfrage des neuen Wertes
            var dlg = new DialogGetStringFromUser();
            // The dialog is prefilled with the current name. Cancel, or leaving the value
            // unchanged, stops without any change.
            dlg.Description = Resources.TypeNewServerName;
            dlg.UserValue = currentServerName;

            dlg.ShowDialog();

            if (dlg.DialogResult == DialogResult.Cancel)
                return;

            var newServerName = dlg.UserValue;

            if (newServerName == currentServerName)
                return;

            //Jetzt lauter Vorkommen ändern
            //https://stackoverflow.com/questions/444798/case-insensitive-containsstring
            currentServerName = currentServerName.ToUpperInvariant();
            // Matching uses ToUpperInvariant, so "srv1" and "SRV1" are both replaced. Only grid
            // cells change; setting Value in code does not raise CellEndEdit, so nothing is spread
            // to other rows and no folder check runs.
            foreach (DataGridViewRow row in DGVData.Rows)
            {
                //Groß-/Klein-Schreibung ignorieren. Alle Vorkommen einsetzen.
                if (row.Cells[ColServer].Value.ToString().ToUpperInvariant() != currentServerName)
                    continue;

                row.Cells[ColServer].Value = newServerName;
            }

            // Nothing is written until the user clicks the enabled button, which calls
            // ChangeServerName.
            CmdChangeServerName.Enabled = true;
        }

        private void chkSkipLocalServer_CheckedChanged(object sender, EventArgs e)
        {
            // Reloading applies the filter, and it also discards unsaved edits.
            Showdata();
        }

        private void CmCheckFolders_Click(object sender, EventArgs e)
        {
            // Set before the task starts so the completion handler shows its message.
            _showCompleted = true;

            // Runs the check on a thread-pool task so the UI stays responsive; progress reaches
            // the grid through the Invoke calls in the handlers.
            Task.Factory.StartNew(CheckPathSettings);
        }

        private void DGVData_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Every edit is cancelled unless the column is Server or Share (column name compared
            // case-insensitively).
            e.Cancel = true;

            if (string.Equals(DGVData.Columns[e.ColumnIndex].Name, ColServer, StringComparison.InvariantCultureIgnoreCase))
                e.Cancel = false;

            if (string.Equals(DGVData.Columns[e.ColumnIndex].Name, ColShare, StringComparison.InvariantCultureIgnoreCase))
                e.Cancel = false;
        }

        private void cmChangeShareValue_Click(object sender, EventArgs e)
        {
            if (DGVData.CurrentCell == null)
                return;

            var oldValue = DGVData.CurrentCell.OwningRow.Cells[ColShare].Value.ToString();

            string newValue;

            //Neues Share-Value von Benutzer abholen
            using (var dlg = new DialogGetStringFromUser())
            {
                dlg.Description = Resources.NewShare;
                dlg.UserValue = oldValue;
                dlg.ShowDialog();

                newValue = dlg.UserValue;
            }

            if (newValue == oldValue)
                return;

            foreach (DataGridViewRow row in DGVData.Rows)
            {
                // Matching uses ToLower, so "Data" and "data" are both replaced. As with the
                // server name, only the grid changes until the save button is clicked.
                var currentValue = row.Cells[ColShare].Value.ToString().ToLower();
                var compareValue = oldValue.ToLower();

                if (currentValue != compareValue)
                    continue;

                row.Cells[ColShare].Value = newValue;
            }

            CmdChangeServerName.Enabled = true;
        }
    }
}
