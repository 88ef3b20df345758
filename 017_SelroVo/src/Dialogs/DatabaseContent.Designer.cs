using SelroVo.Controls;
using SelroVo.Controls.DataGridView;

namespace SelroVo.Dialogs
{
    partial class DatabaseContent
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseContent));
            this.DGVData = new ZenneliaDataGridView();
            this.cmFunctions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CmShowDataWithExplorer = new System.Windows.Forms.ToolStripMenuItem();
            this.CmDeleteFromDB = new System.Windows.Forms.ToolStripMenuItem();
            this.cmChangeServerName = new System.Windows.Forms.ToolStripMenuItem();
            this.cmChangeShareValue = new System.Windows.Forms.ToolStripMenuItem();
            this.CmCheckFolders = new System.Windows.Forms.ToolStripMenuItem();
            this.CmdChangeServerName = new ZenneliaButton();
            this.chkSkipLocalServer = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.DGVData)).BeginInit();
            this.cmFunctions.SuspendLayout();
            this.SuspendLayout();
            // 
            // DGVData
            // 
            this.DGVData.AllowUserToAddRows = false;
            this.DGVData.AllowUserToDeleteRows = false;
            this.DGVData.AllowUserToResizeColumns = false;
            this.DGVData.AllowUserToResizeRows = false;
            resources.ApplyResources(this.DGVData, "DGVData");
            this.DGVData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVData.ContextMenuStrip = this.cmFunctions;
            this.DGVData.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.DGVData.Name = "DGVData";
            this.DGVData.RowHeadersVisible = false;
            this.DGVData.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DGVData_CellBeginEdit);
            this.DGVData.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVData_CellClick);
            this.DGVData.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVData_CellEndEdit);
            this.DGVData.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.DGVData_CellToolTipTextNeeded);
            // 
            // cmFunctions
            // 
            this.cmFunctions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CmShowDataWithExplorer,
            this.CmDeleteFromDB,
            this.cmChangeServerName,
            this.cmChangeShareValue,
            this.CmCheckFolders});
            this.cmFunctions.Name = "cmFunctions";
            resources.ApplyResources(this.cmFunctions, "cmFunctions");
            // 
            // CmShowDataWithExplorer
            // 
            this.CmShowDataWithExplorer.Name = "CmShowDataWithExplorer";
            resources.ApplyResources(this.CmShowDataWithExplorer, "CmShowDataWithExplorer");
            this.CmShowDataWithExplorer.Click += new System.EventHandler(this.CmShowDataWithExplorer_Click);
            // 
            // CmDeleteFromDB
            // 
            this.CmDeleteFromDB.Name = "CmDeleteFromDB";
            resources.ApplyResources(this.CmDeleteFromDB, "CmDeleteFromDB");
            this.CmDeleteFromDB.Click += new System.EventHandler(this.CmDeleteFromDB_Click);
            // 
            // cmChangeServerName
            // 
            this.cmChangeServerName.Name = "cmChangeServerName";
            resources.ApplyResources(this.cmChangeServerName, "cmChangeServerName");
            this.cmChangeServerName.Click += new System.EventHandler(this.cmChangeServerName_Click);
            // 
            // cmChangeShareValue
            // 
            this.cmChangeShareValue.Name = "cmChangeShareValue";
            resources.ApplyResources(this.cmChangeShareValue, "cmChangeShareValue");
            this.cmChangeShareValue.Click += new System.EventHandler(this.cmChangeShareValue_Click);
            // 
            // CmCheckFolders
            // 
            this.CmCheckFolders.Name = "CmCheckFolders";
            resources.ApplyResources(this.CmCheckFolders, "CmCheckFolders");
            this.CmCheckFolders.Click += new System.EventHandler(this.CmCheckFolders_Click);
            // 
            // CmdChangeServerName
            // 
            resources.ApplyResources(this.CmdChangeServerName, "CmdChangeServerName");
            this.CmdChangeServerName.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            this.CmdChangeServerName.ForeColor = System.Drawing.Color.White;
            this.CmdChangeServerName.Name = "CmdChangeServerName";
            this.CmdChangeServerName.UseVisualStyleBackColor = true;
            this.CmdChangeServerName.Click += new System.EventHandler(this.CmdChangeServerName_Click);
            // 
            // chkSkipLocalServer
            // 
            resources.ApplyResources(this.chkSkipLocalServer, "chkSkipLocalServer");
            this.chkSkipLocalServer.Name = "chkSkipLocalServer";
            this.chkSkipLocalServer.UseVisualStyleBackColor = true;
            this.chkSkipLocalServer.CheckedChanged += new System.EventHandler(this.chkSkipLocalServer_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DatabaseContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.chkSkipLocalServer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CmdChangeServerName);
            this.Controls.Add(this.DGVData);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseContent";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.UpdateDatabase_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DGVData)).EndInit();
            this.cmFunctions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ZenneliaDataGridView DGVData;
        private System.Windows.Forms.ContextMenuStrip cmFunctions;
        private System.Windows.Forms.ToolStripMenuItem CmShowDataWithExplorer;
        private System.Windows.Forms.ToolStripMenuItem CmDeleteFromDB;
        private System.Windows.Forms.ToolStripMenuItem cmChangeServerName;
        private System.Windows.Forms.CheckBox chkSkipLocalServer;
        private System.Windows.Forms.ToolStripMenuItem CmCheckFolders;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem cmChangeShareValue;
        private ZenneliaButton CmdChangeServerName;
    }
}
