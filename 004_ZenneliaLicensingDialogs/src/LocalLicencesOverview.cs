/*
 * Shows the licence checks reported by the local network service in two grids, one for OK checks
 * and one for failed checks, filtered by program and computer name. Init wires handlers that both
 * grids share and does the first load. SetDataGridData fetches the items, refills the two filter
 * combo boxes, binds both grids and renames or hides columns; it runs again on refresh, on a
 * filter change and after a release. Two flags link the handlers: _setComboboxes mutes the combo
 * handlers while their lists are refilled, and _contextMenuOpen makes dataGrid_CellFormatting
 * paint the right-clicked row while the menu is open. CheckConnection runs before each fetch and
 * each release, and it ends the process when the service client is unavailable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Common.LocalNetworkServiceReference;


namespace Zennelia.Licensing.Dialogs
{
    public class LocalLicencesOverview : Form
    {
        /// <summary>
        /// Set only while the context menu is open over an OK row of the active grid;
        /// dataGrid_CellFormatting reads it to paint that row in the highlight colour.
        /// </summary>
        private bool _contextMenuOpen;
        /// <summary>
        /// True while SetDataGridData refills the combo boxes, so the SelectedIndexChanged handlers
        /// return at once instead of reloading the grids recursively.
        /// </summary>
        private bool _setComboboxes;

        private IContainer components;
        private ZenneliaButton btnRefresh;
        private Label lblInfo;
        private Label lblCustomer;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem releaseLicenceMenuItem;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private DataGridView dataGridViewActive;
        private TabPage tabPage2;
        private DataGridView dataGridViewFailed;
        private Label label2;
        private Label label1;
        private ComboBox cboUserName;
        private ComboBox cboProgram;
        private ZenneliaButton btnLicenceInfo;

        /// <summary>
        /// Init runs after InitializeComponent because it uses the grids and combo boxes; its
        /// CheckConnection can end the process before the form is ever shown.
        /// </summary>
        public LocalLicencesOverview()
        {
            InitializeComponent();
            Application.EnableVisualStyles();
            Init();
        }

        private void Init()
        {
            CheckConnection();

            // Each shared handler casts sender to find the grid it works on.
            dataGridViewActive.CellMouseDown += DataGridViewOnCellMouseDown;
            dataGridViewFailed.CellMouseDown += DataGridViewOnCellMouseDown;

            dataGridViewActive.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            dataGridViewFailed.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            dataGridViewActive.CellFormatting += dataGrid_CellFormatting;
            dataGridViewFailed.CellFormatting += dataGrid_CellFormatting;

            // Any selection is cleared at once, so no row keeps the default selection colour; the
            // only row highlight is the one painted in dataGrid_CellFormatting.
            dataGridViewActive.SelectionChanged += (sender, args) => ((DataGridView)sender).ClearSelection();
            dataGridViewFailed.SelectionChanged += (sender, args) => ((DataGridView)sender).ClearSelection();

            contextMenu.Opening += ContextMenuOnOpening;
            // Closing resets the flag and repaints, so the highlighted row falls back to its
            // status colour.
            contextMenu.Closed += (sender, args) =>
            {
                _contextMenuOpen = false;
                dataGridViewActive.Refresh();
            };

            // On this first load both combo boxes are empty with SelectedIndex -1, so
            // GetFilteredItems applies no filter and SetDataGridData fills them and selects the
            // All entry.
            GetLicenceChecks();
            SetLicenceInfo();
        }

        /// <summary>
        /// Shows a message and exits with code 1 when no client is returned, when a client that is
        /// not Opened is aborted and no client is returned afterwards, or when any of these calls
        /// throws, in which case the exception text is shown.
        /// </summary>
        private static void CheckConnection()
        {
            try
            {
                if (Connection.GetLocalNetworkClient() == null)
                {
                    MessageBox.Show(Properties.Resources.LocalNetworkServerNotavailable);
                    System.Environment.Exit(1);
                }
                else if (Connection.GetLocalNetworkClient().State != System.ServiceModel.CommunicationState.Opened)
                {
                    // The client is aborted and fetched again; only a null result after that
                    // counts as unavailable.
                    Connection.GetLocalNetworkClient().Abort();
                    if (Connection.GetLocalNetworkClient() == null)
                    {
                        MessageBox.Show(Properties.Resources.LocalNetworkServerNotavailable);
                        System.Environment.Exit(1);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// Runs for any mouse button. Moving CurrentCell to the clicked cell makes CurrentRow the
        /// row under the pointer, which ContextMenuOnOpening and ReleaseLicence then read.
        /// </summary>
        private void DataGridViewOnCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header cells report index -1 and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var dataGridView = ((DataGridView)sender);
            dataGridView.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            dataGridView.Rows[e.RowIndex].Selected = true;
            dataGridView.Focus();
        }

        /// <summary>
        /// Cancels the menu when the current row's status is not OK; for an OK row it sets the flag
        /// and repaints so the row is highlighted while the menu is open.
        /// </summary>
        private void ContextMenuOnOpening(object sender, CancelEventArgs cancelEventArgs)
        {
            if (dataGridViewActive.CurrentRow == null)
            {
                return;
            }
            if (((LicenceDataItem)dataGridViewActive.CurrentRow.DataBoundItem).Status == LicenceState.OK)
            {
                _contextMenuOpen = true;
                dataGridViewActive.Refresh();
            }
            else
            {
                cancelEventArgs.Cancel = true;
            }
        }

        private void SetLicenceInfo()
        {
            lblInfo.Text = Tools.GetCustomerName() + ", " + Tools.GetCustomerNumber();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            GetLicenceChecks();
        }

        /// <summary>
        /// When called from another thread, this marshals to the UI thread through the active grid;
        /// Invoke blocks until SetDataGridData has finished there.
        /// </summary>
        private void GetLicenceChecks()
        {
            if (InvokeRequired)
            {
                dataGridViewActive.Invoke(new Action(SetDataGridData));
                return;
            }
            SetDataGridData();
        }

        private void SetDataGridData()
        {
            dataGridViewActive.DataSource = null;

            CheckConnection();
            // The combo lists are built from the full item list while the grids get only the
            // filtered subset, so picking a filter never removes the other choices.
            var items = GetLicenceCheckItems();
            var filteredItems = GetFilteredItems(items.ToList());

            //Aktive
            var active = filteredItems.Where(c => c.Status == LicenceState.OK).ToList();

            //Fehlerhafte
            var failed = filteredItems.Where(c => c.Status == LicenceState.Error).ToList();

            // Setting SelectedIndex = 0 below raises SelectedIndexChanged; with the flag set, the
            // handlers return instead of calling this method again.
            _setComboboxes = true;
            // Entry 0 is always the All text, which GetFilteredItems treats as no filter because
            // it filters only when SelectedIndex > 0.
            var programs = new List<string> { Properties.Resources.All };
            programs.AddRange(items.Select(c => c.Programm).Distinct());
            var users = new List<string> { Properties.Resources.All };
            users.AddRange(items.Select(c => c.Computername).Distinct());

            if (cboProgram.Items.Count == 0)
            {
                cboProgram.Items.AddRange(programs.ToArray());
                cboProgram.SelectedIndex = 0;
            }
            else
            {
                // Only values not yet listed are appended, and values that no longer occur stay in
                // the list: with All, A, B listed and All, B, C fetched, only C is added.
                var newItems = programs.Except(cboProgram.Items.Cast<string>()).ToList();
                if (newItems.Any())
                {
                    cboProgram.Items.AddRange(newItems.ToArray());
                }
            }
            if (cboUserName.Items.Count == 0)
            {
                cboUserName.Items.AddRange(users.ToArray());
                cboUserName.SelectedIndex = 0;
            }
            else
            {
                var newItems = users.Except(cboUserName.Items.Cast<string>()).ToList();
                if (newItems.Any())
                {
                    cboUserName.Items.AddRange(newItems.ToArray());
                }
            }
            _setComboboxes = false;


            // Binding generates columns from the item's properties, so the name lookups below
            // depend on those property names; an unknown name yields a null column and the
            // property access throws.
            dataGridViewActive.DataSource = active;
            dataGridViewFailed.DataSource = failed;

            // The failed grid hides the same columns except Hash.
            dataGridViewActive.Columns["Hash"].Visible = false;
            dataGridViewActive.Columns["Status"].Visible = false;
            dataGridViewActive.Columns["PrgKey"].Visible = false;
            // The raw ZenneliaId stays hidden; its display copy, set in GetFilteredItems, is shown
            // instead.
            dataGridViewActive.Columns["ZenneliaIdDisplayValue"].HeaderText = "ZENNELIA ID";
            dataGridViewActive.Columns["ZenneliaId"].Visible = false;

            dataGridViewFailed.Columns["Status"].Visible = false;
            dataGridViewFailed.Columns["PrgKey"].Visible = false;
            dataGridViewFailed.Columns["ZenneliaIdDisplayValue"].HeaderText = "ZENNELIA ID";
            dataGridViewFailed.Columns["ZenneliaId"].Visible = false;

            dataGridViewActive.Columns["Datum"].HeaderText = Properties.Resources.CheckDate;
            dataGridViewFailed.Columns["Datum"].HeaderText = Properties.Resources.CheckDate;
            dataGridViewActive.Columns["Programm"].HeaderText = Properties.Resources.Program;
            dataGridViewFailed.Columns["Programm"].HeaderText = Properties.Resources.Program;

            StretchLastColumn();
        }

        /// <summary>
        /// Filters on exact text equality with the selected combo entries and sets
        /// ZenneliaIdDisplayValue on every returned item; with no filter active, the same list
        /// instance comes back, modified in place.
        /// </summary>
        private List<LicenceDataItem> GetFilteredItems(List<LicenceDataItem> items)
        {
            var filteredItems = items;
            if (cboProgram.SelectedIndex > 0 && cboProgram.SelectedItem != null)
            {
                filteredItems = filteredItems.Where(c => c.Programm == cboProgram.SelectedItem.ToString()).ToList();
            }
            if (cboUserName.SelectedIndex > 0 && cboProgram.SelectedItem != null)
            {
                filteredItems = filteredItems.Where(c => c.Computername == cboUserName.SelectedItem.ToString()).ToList();
            }
            foreach (var licenceDataItem in filteredItems)
            {
                if (licenceDataItem.ZenneliaId == Tools.GetUniqueIdentifier())
                {
                    // An id equal to this workstation's identifier X shows as the MyWorkplace text
                    // followed by (X); other ids show unchanged.
                    licenceDataItem.ZenneliaIdDisplayValue = Properties.Resources.MyWorkplace + " (" + licenceDataItem.ZenneliaId + ")";
                }
                else
                {
                    licenceDataItem.ZenneliaIdDisplayValue = licenceDataItem.ZenneliaId;
                }
            }
            return filteredItems;
        }

        private static List<LicenceDataItem> GetLicenceCheckItems()
        {
            // Pending checks are dropped; SetDataGridData then puts OK items in one grid and Error
            // items in the other, so any other state reaches only the combo lists.
            return Connection.GetLocalNetworkClient().GetLicenceChecks().Where(c => c.State != LicenceState.Pending).Select(c =>
            new LicenceDataItem
            {
                Status = c.State,
                Programm = c.Program,
                Datum = c.CheckDate,
                Computername = c.Computername,
                ZenneliaId = c.ZenneliaId,
                PrgKey = c.PrgKey
            }).ToList();
        }

        /// <summary>
        /// Colours each cell by its row: the highlight colour for the current row while the context
        /// menu is open, light coral for Error, light green for OK and light gray otherwise. A new
        /// style is assigned on every formatting pass, so the colour follows the current state.
        /// </summary>
        private void dataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var dataGrid = (DataGridView)sender;
            var dataItem = (LicenceDataItem)dataGrid.Rows[e.RowIndex].DataBoundItem;
            if (dataItem == null) return;

            if (_contextMenuOpen && dataGrid.CurrentRow != null && dataGrid.CurrentRow.Index == e.RowIndex)
            {
                dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = new DataGridViewCellStyle { BackColor = SystemColors.Highlight };
            }
            else if (dataItem.Status == LicenceState.Error)
            {
                dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = new DataGridViewCellStyle { BackColor = Color.LightCoral };
            }
            else if (dataItem.Status == LicenceState.OK)
            {
                dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = new DataGridViewCellStyle { BackColor = Color.LightGreen };
            }
            else
            {
                dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style = new DataGridViewCellStyle { BackColor = Color.LightGray };
            }
        }

        /// <summary>
        /// Every column sizes to its content except one, which fills the remaining width: in the
        /// active grid it is the column shown last by DisplayIndex, in the failed grid the last one
        /// in collection order.
        /// </summary>
        private void StretchLastColumn()
        {
            for (var i = 0; i < dataGridViewActive.Columns.Count; i++)
            {
                dataGridViewActive.Columns[i].AutoSizeMode = dataGridViewActive.Columns[i].DisplayIndex != dataGridViewActive.Columns.Count - 1
                    ? DataGridViewAutoSizeColumnMode.AllCells
                    : DataGridViewAutoSizeColumnMode.Fill;
            }

            for (var i = 0; i < dataGridViewFailed.Columns.Count; i++)
            {
                dataGridViewFailed.Columns[i].AutoSizeMode = i != dataGridViewFailed.Columns.Count - 1
                    ? DataGridViewAutoSizeColumnMode.AllCells
                    : DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        private void releaseLicenceMenuItem_Click(object sender, EventArgs e)
        {
            ReleaseLicence();
        }

        /// <summary>
        /// Only a licence whose ZenneliaId matches this workstation's identifier can be released.
        /// The grids are reloaded afterwards.
        /// </summary>
        private void ReleaseLicence()
        {
            // CurrentRow was moved to the right-clicked row by DataGridViewOnCellMouseDown.
            if (dataGridViewActive.CurrentRow == null) return;

            var item = (LicenceDataItem)dataGridViewActive.CurrentRow.DataBoundItem;
            if (item.ZenneliaId != Tools.GetUniqueIdentifier())
            {
                MessageBox.Show(Properties.Resources.ReleaseInfo);
                return;
            }
            // The warning text takes the program name as its first format argument; answering No
            // stops before anything is changed.
            if (MessageBox.Show(string.Format(Properties.Resources.ReleaseWarning, item.Programm), "", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }
            CheckConnection();

            // The running program with this program key is ended first, and only then is the
            // release sent to the service, with the item's ZenneliaId as HashIdentifier.
            Tools.KillProgramByProgramKey(item.PrgKey);

            var licenceData = new LicenceData { HashIdentifier = item.ZenneliaId, PrgKey = item.PrgKey };
            Connection.GetLocalNetworkClient().ReleaseLicence(licenceData);
            // Reloads both grids and the combo lists from the service.
            GetLicenceChecks();

        }

        /// <summary>
        /// Both combo handlers reload the grids on a user choice and do nothing during a refill in
        /// SetDataGridData.
        /// </summary>
        private void cboUserName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_setComboboxes) return;
            SetDataGridData();
        }

        private void cboProgram_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_setComboboxes) return;
            SetDataGridData();
        }

        private void btnLicenceInfo_Click(object sender, EventArgs e)
        {
            // The info dialog is modal and owned by this form.
            new LicenceInfo().ShowDialog(this);
        }

        private void LocalLicencesOverview_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources. Only the active grid gets the
        /// context menu, so licences can be released only from that tab; both grids are read-only,
        /// hide row headers and allow a single selected row.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(LocalLicencesOverview));
            btnRefresh = new ZenneliaButton();
            contextMenu = new ContextMenuStrip(components);
            releaseLicenceMenuItem = new ToolStripMenuItem();
            lblInfo = new Label();
            lblCustomer = new Label();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            dataGridViewActive = new DataGridView();
            tabPage2 = new TabPage();
            dataGridViewFailed = new DataGridView();
            label2 = new Label();
            label1 = new Label();
            cboUserName = new ComboBox();
            cboProgram = new ComboBox();
            btnLicenceInfo = new ZenneliaButton();
            contextMenu.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            ((ISupportInitialize)dataGridViewActive).BeginInit();
            tabPage2.SuspendLayout();
            ((ISupportInitialize)dataGridViewFailed).BeginInit();
            SuspendLayout();
            // 
            // btnRefresh
            // 
            resources.ApplyResources(btnRefresh, "btnRefresh");
            btnRefresh.Name = "btnRefresh";
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += btnRefresh_Click;
            // 
            // contextMenu
            // 
            contextMenu.Items.AddRange(new ToolStripItem[] { releaseLicenceMenuItem });
            contextMenu.Name = "contextMenu";
            resources.ApplyResources(contextMenu, "contextMenu");
            // 
            // releaseLicenceMenuItem
            // 
            releaseLicenceMenuItem.Name = "releaseLicenceMenuItem";
            resources.ApplyResources(releaseLicenceMenuItem, "releaseLicenceMenuItem");
            releaseLicenceMenuItem.Click += releaseLicenceMenuItem_Click;
            // 
            // lblInfo
            // 
            resources.ApplyResources(lblInfo, "lblInfo");
            lblInfo.Name = "lblInfo";
            // 
            // lblCustomer
            // 
            resources.ApplyResources(lblCustomer, "lblCustomer");
            lblCustomer.Name = "lblCustomer";
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(dataGridViewActive);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // dataGridViewActive
            // 
            dataGridViewActive.AllowUserToAddRows = false;
            dataGridViewActive.AllowUserToDeleteRows = false;
            dataGridViewActive.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridViewActive, "dataGridViewActive");
            dataGridViewActive.BackgroundColor = Color.WhiteSmoke;
            dataGridViewActive.BorderStyle = BorderStyle.None;
            dataGridViewActive.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewActive.ContextMenuStrip = contextMenu;
            dataGridViewActive.MultiSelect = false;
            dataGridViewActive.Name = "dataGridViewActive";
            dataGridViewActive.ReadOnly = true;
            dataGridViewActive.RowHeadersVisible = false;
            dataGridViewActive.RowTemplate.Height = 18;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(dataGridViewFailed);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // dataGridViewFailed
            // 
            dataGridViewFailed.AllowUserToAddRows = false;
            dataGridViewFailed.AllowUserToDeleteRows = false;
            dataGridViewFailed.AllowUserToResizeRows = false;
            resources.ApplyResources(dataGridViewFailed, "dataGridViewFailed");
            dataGridViewFailed.BackgroundColor = Color.WhiteSmoke;
            dataGridViewFailed.BorderStyle = BorderStyle.None;
            dataGridViewFailed.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewFailed.MultiSelect = false;
            dataGridViewFailed.Name = "dataGridViewFailed";
            dataGridViewFailed.ReadOnly = true;
            dataGridViewFailed.RowHeadersVisible = false;
            dataGridViewFailed.RowTemplate.Height = 18;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cboUserName
            // 
            resources.ApplyResources(cboUserName, "cboUserName");
            cboUserName.DropDownStyle = ComboBoxStyle.DropDownList;
            cboUserName.FormattingEnabled = true;
            cboUserName.Name = "cboUserName";
            cboUserName.SelectedIndexChanged += cboUserName_SelectedIndexChanged;
            // 
            // cboProgram
            // 
            resources.ApplyResources(cboProgram, "cboProgram");
            cboProgram.DropDownStyle = ComboBoxStyle.DropDownList;
            cboProgram.FormattingEnabled = true;
            cboProgram.Name = "cboProgram";
            cboProgram.SelectedIndexChanged += cboProgram_SelectedIndexChanged;
            // 
            // btnLicenceInfo
            // 
            resources.ApplyResources(btnLicenceInfo, "btnLicenceInfo");
            btnLicenceInfo.Name = "btnLicenceInfo";
            btnLicenceInfo.UseVisualStyleBackColor = true;
            btnLicenceInfo.Click += btnLicenceInfo_Click;
            // 
            // LocalLicencesOverview
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(btnLicenceInfo);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(cboUserName);
            Controls.Add(cboProgram);
            Controls.Add(tabControl1);
            Controls.Add(lblCustomer);
            Controls.Add(lblInfo);
            Controls.Add(btnRefresh);
            Name = "LocalLicencesOverview";
            Load += LocalLicencesOverview_Load;
            contextMenu.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewActive).EndInit();
            tabPage2.ResumeLayout(false);
            ((ISupportInitialize)dataGridViewFailed).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
