/*
 * Shows the installed release's components in a grid and lets the user install or uninstall them.
 * Each view of the list builds a fresh RuntimeComponents from the release name and folder read in
 * the constructor. InitData builds the columns and rows, and Load wires the grid events and header
 * tooltips. Clicking a painted row-header icon asks for confirmation and uninstalls that row's
 * component. The check button runs a download check whose progress and completion events append to
 * the message box and reload the list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Controls;
using SelroVo.Controls.DataGridView;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Properties;

namespace SelroVo.TabViews
{
    public class ComponentView : UserControl, IZenneliaUserControl
    {
        private const string _colComponent = "component";
        private const string _colFilename = "filename";
        private readonly string _releaseFolder;
        private readonly string _releaseName;
        private System.ComponentModel.IContainer components;
        private Controls.DataGridView.ZenneliaDataGridView DGVComponents;
        private Label lbComponentFile;
        private TextBox _tbMessages;
        private Panel panel1;
        private ZenneliaButton cmdCheckInstallAllComponents;
        private ContextMenuStrip contextMenuStripZenneliaBase;
        private ToolStripMenuItem menuItemReinstallZenneliaBase;
        private ToolStripMenuItem openLogFolderToolStripMenuItem;

        public ComponentView()
        {
            InitializeComponent();

            _releaseName = Release.GetInstalledReleaseName(null);
            _releaseFolder = Directories.GetInstalledReleaseFolder();
        }

        private void UcComponent_Load(object sender, EventArgs e)
        {
            InitGrid();
            SetToolTips();
        }

        private void SetToolTips()
        {
            foreach (DataGridViewRow row in DGVComponents.Rows)
            {
                row.HeaderCell.ToolTipText = Resources.UninstallsComponent;
            }
        }

        /// <summary>
        ///     Initializes the grid.
        /// </summary>
        private void InitGrid()
        {
            DGVComponents.RowPostPaint += DgvDataOnRowPostPaint;
            DGVComponents.CellClick += DgvComponentsOnCellClick;

            DGVComponents.RowHeadersVisible = true;
            // Padding(int) pads every side by the full header width, which leaves header text no
            // room beside the icon drawn in RowPostPaint.
            DGVComponents.RowHeadersDefaultCellStyle.Padding = new Padding(DGVComponents.RowHeadersWidth);
            DGVComponents.RowHeadersVisible = true;
        }

        private void DgvComponentsOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column index -1 is the row header, so only clicks on the header icon of a real row
            // reach the uninstall path.
            if (e.ColumnIndex != -1 || e.RowIndex < 0)
            {
                return;
            }

            UninstallComponent(DGVComponents.Rows[e.RowIndex]);
        }

        private void DgvDataOnRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Converts the screen cursor position to grid coordinates and hit-tests it, so the
            // hover icon is drawn only for the header the pointer is over.
            var point = DGVComponents.PointToClient(new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y));
            DataGridView.HitTestInfo hitTest = DGVComponents.HitTest(point.X, point.Y);
            System.Drawing.Bitmap icon = hitTest.RowIndex == e.RowIndex && hitTest.ColumnIndex == -1
                ? Resources.delete_hover
                : Resources.delete1;
            System.Drawing.Graphics g = e.Graphics;

            // Center the image inside the headers cell
            var imageHeight = icon.Height;
            var imageWidth = icon.Width;
            // With a 40-pixel header and a 16-pixel icon, x = X + 20 - 8 = X + 12; with a 22-pixel
            // row, y = Y + (22 - 16) / 2 = Y + 3.
            int x = e.RowBounds.X + (DGVComponents.RowHeadersWidth / 2) - (imageWidth / 2);
            int y = e.RowBounds.Y + ((DGVComponents.Rows[e.RowIndex].Height - imageHeight) / 2);
            var rect = new System.Drawing.Rectangle(x, y, imageWidth, imageHeight);

            // Draw the image inside row header
            g.DrawImage(icon, rect);
            // Each paint fetches the bitmap again from Resources, so it is disposed once drawn.
            icon.Dispose();
        }

        /// <summary>
        ///     Sets the component list.
        /// </summary>
        private void SetComponentList()
        {
            DGVComponents.Columns.Clear();
            DGVComponents.Columns.Add(_colComponent, Resources.Component);
            DGVComponents.Columns.Add(_colFilename, Resources.File);
            // The filename column keeps each component's InstallObject on the row without showing
            // it.
            DGVComponents.Columns[1].Visible = false;
            SetComponents();
            ZenneliaDataGridView.DisableOrderingRows(DGVComponents);
        }

        /// <summary>
        ///     Sets the components.
        /// </summary>
        private void SetComponents()
        {
            // Rows are rebuilt from scratch on every call, so tooltips set at Load do not reach
            // rows added here later.
            DGVComponents.Rows.Clear();
            var runtimeComponents = new RuntimeComponents(_releaseName, _releaseFolder);
            lbComponentFile.Text = string.Format(Resources.ListReadFrom, Path.GetFileName(runtimeComponents.ComponentFilename()));
            foreach (Models.IComponent reinstalationObject in runtimeComponents.GetComponentList().Where(reinstallation => reinstallation.AutoInstall))
            {
                // Components with zero or negative InstallRequired are left out, as are those
                // without AutoInstall.
                if (reinstalationObject.InstallRequired <= 0)
                {
                    continue;
                }

                int iRow = DGVComponents.Rows.Add(reinstalationObject.Name, reinstalationObject.InstallObject);
                if (reinstalationObject.Name == "ZenneliaBase")
                {
                    // Only the row named exactly ZenneliaBase gets the reinstall and log-folder
                    // menu.
                    DGVComponents.Rows[iRow].ContextMenuStrip = contextMenuStripZenneliaBase;
                }
            }

            DataGridViewColumn colHeaderComponent = DGVComponents.Columns[_colComponent];
            // Columns[name] returns null when SetComponents runs before SetComponentList has added
            // the column.
            if (colHeaderComponent != null)
            {
                colHeaderComponent.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }

            DGVComponents.AutoResizeColumns();
        }

        private void AddMessage(string message)
        {
            _tbMessages.AppendText(message + Environment.NewLine);
        }

        private void cmdCheckInstallAllComponents_Click(object sender, EventArgs e)
        {
            AddMessage(Common.GetMessageWithTimeStamp(Resources.CheckComponentsStarted));
            var runtimeComponents = new RuntimeComponents(_releaseName, _releaseFolder);
            runtimeComponents.CheckInstallProgress += ComponentCheckProgress;
            runtimeComponents.CheckInstallCompleted += ComponentInstallCompleted;
            // Returns once the check is started; results arrive through the two handlers attached
            // above.
            runtimeComponents.CheckDownloads(true);
        }

        private void ComponentInstallCompleted(object sender, ComponentCheckCompletedEventargs e)
        {
            // Invoke runs the update on the control's thread, whichever thread raises the event.
            Invoke((MethodInvoker)delegate
            {
                AddMessage(e.CompletedMessage);
                SetComponents();
            });
        }

        private void ComponentCheckProgress(object sender, ComponentCheckProgressEventargs e)
        {
            Invoke((MethodInvoker)delegate
            {
                AddMessage(e.ProgressMessage);
            });
        }

        private void UninstallComponent(DataGridViewRow row)
        {
            // The dialog offers only Yes and No, so anything but No goes on.
            if (MessageBox.Show(Resources.UninstallComponentConfirmation, "", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            // The guard reads the grid's current cell, while the name below comes from the row
            // passed in.
            if (DGVComponents.CurrentCell == null)
            {
                return;
            }

            // The component name, not a release name, is what is passed to UninstallOneComponent.
            string release = row.Cells[_colComponent].Value.ToString();
            var rc = new RuntimeComponents(_releaseName, _releaseFolder);
            rc.CheckInstallCompleted += ComponentInstallCompleted;
            rc.UninstallOneComponent(release);
            // The list is reloaded here and again when CheckInstallCompleted fires.
            SetComponents();
        }

        public void InitData()
        {
            SetComponentList();
        }

        public string GetTitle()
        {
            return Resources.ComponentsSettingsTitle;
        }

        private void menuItemReinstallZenneliaBase_Click(object sender, EventArgs e)
        {
            RuntimeComponents.ReinstallZenneliaBase();
        }

        private void DGVComponents_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click selects the cell and makes it current only for data rows outside the
            // first column; any other mouse-down just clears the selection.
            DGVComponents.ClearSelection();
            if (e.Button == MouseButtons.Right)
            {
                int rowId = e.RowIndex;
                if (e.RowIndex != -1 && e.ColumnIndex > 0)
                {
                    DGVComponents.Rows[rowId].Cells[e.ColumnIndex].Selected = true;
                    DGVComponents.CurrentCell = DGVComponents.Rows[rowId].Cells[e.ColumnIndex];
                }
            }
        }

        private void openLogFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the user's temp folder through the shell.
            Process.Start(Path.GetTempPath());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentView));
            lbComponentFile = new Label();
            _tbMessages = new TextBox();
            panel1 = new Panel();
            cmdCheckInstallAllComponents = new ZenneliaButton();
            DGVComponents = new Controls.DataGridView.ZenneliaDataGridView();
            contextMenuStripZenneliaBase = new ContextMenuStrip(components);
            menuItemReinstallZenneliaBase = new ToolStripMenuItem();
            openLogFolderToolStripMenuItem = new ToolStripMenuItem();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DGVComponents).BeginInit();
            contextMenuStripZenneliaBase.SuspendLayout();
            SuspendLayout();
            // 
            // lbComponentFile
            // 
            resources.ApplyResources(lbComponentFile, "lbComponentFile");
            lbComponentFile.Name = "lbComponentFile";
            // 
            // _tbMessages
            // 
            _tbMessages.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(_tbMessages, "_tbMessages");
            _tbMessages.Name = "_tbMessages";
            _tbMessages.ReadOnly = true;
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(_tbMessages);
            panel1.Name = "panel1";
            // 
            // cmdCheckInstallAllComponents
            // 
            resources.ApplyResources(cmdCheckInstallAllComponents, "cmdCheckInstallAllComponents");
            cmdCheckInstallAllComponents.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            cmdCheckInstallAllComponents.ForeColor = System.Drawing.Color.White;
            cmdCheckInstallAllComponents.Name = "cmdCheckInstallAllComponents";
            cmdCheckInstallAllComponents.UseVisualStyleBackColor = true;
            cmdCheckInstallAllComponents.Click += cmdCheckInstallAllComponents_Click;
            // 
            // DGVComponents
            // 
            DGVComponents.AllowUserToAddRows = false;
            DGVComponents.AllowUserToDeleteRows = false;
            DGVComponents.AllowUserToResizeColumns = false;
            DGVComponents.AllowUserToResizeRows = false;
            resources.ApplyResources(DGVComponents, "DGVComponents");
            DGVComponents.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DGVComponents.EditMode = DataGridViewEditMode.EditProgrammatically;
            DGVComponents.Name = "DGVComponents";
            DGVComponents.RowHeadersVisible = false;
            DGVComponents.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DGVComponents.CellMouseDown += DGVComponents_CellMouseDown;
            // 
            // contextMenuStripZenneliaBase
            // 
            contextMenuStripZenneliaBase.Items.AddRange(new ToolStripItem[] { menuItemReinstallZenneliaBase, openLogFolderToolStripMenuItem });
            contextMenuStripZenneliaBase.Name = "contextMenuStripZenneliaBase";
            contextMenuStripZenneliaBase.ShowImageMargin = false;
            resources.ApplyResources(contextMenuStripZenneliaBase, "contextMenuStripZenneliaBase");
            // 
            // menuItemReinstallZenneliaBase
            // 
            menuItemReinstallZenneliaBase.Name = "menuItemReinstallZenneliaBase";
            resources.ApplyResources(menuItemReinstallZenneliaBase, "menuItemReinstallZenneliaBase");
            menuItemReinstallZenneliaBase.Click += menuItemReinstallZenneliaBase_Click;
            // 
            // openLogFolderToolStripMenuItem
            // 
            openLogFolderToolStripMenuItem.Name = "openLogFolderToolStripMenuItem";
            resources.ApplyResources(openLogFolderToolStripMenuItem, "openLogFolderToolStripMenuItem");
            openLogFolderToolStripMenuItem.Click += openLogFolderToolStripMenuItem_Click;
            // 
            // ComponentView
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            Controls.Add(cmdCheckInstallAllComponents);
            Controls.Add(panel1);
            Controls.Add(lbComponentFile);
            Controls.Add(DGVComponents);
            Name = "ComponentView";
            Load += UcComponent_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)DGVComponents).EndInit();
            contextMenuStripZenneliaBase.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
