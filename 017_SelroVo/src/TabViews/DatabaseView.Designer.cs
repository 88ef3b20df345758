using SelroVo.Controls;

namespace SelroVo.TabViews
{
    partial class DatabaseView
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cbConnectionsPrimary;
        private System.Windows.Forms.ContextMenuStrip cmDGVFunctions;
        private System.Windows.Forms.ToolStripMenuItem cmEditConnection;
        private System.Windows.Forms.ToolStripMenuItem cmSetConnection;
        private System.Windows.Forms.ToolStripMenuItem cmSetAlternateConnections;
        private System.Windows.Forms.Label lbZenneliaDB;
        private System.Windows.Forms.Label lblAlternate;
        private System.Windows.Forms.ComboBox cbConnectionsAlternate;
        private System.Windows.Forms.ContextMenuStrip cmDatabaseName;
        private System.Windows.Forms.ToolStripMenuItem cmSetZenneliaDatabaseName;
        private ZenneliaButton cmdNew;
        private ZenneliaButton cmdCheck1;
        private ZenneliaButton cmdEdit1;
        private System.Windows.Forms.TextBox _tbMessages;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.GroupBox gbProjectsDB;
        private ZenneliaButton _btnDefault;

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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseView));
            this.cmDatabaseName = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmSetZenneliaDatabaseName = new System.Windows.Forms.ToolStripMenuItem();
            this.cbConnectionsPrimary = new System.Windows.Forms.ComboBox();
            this.cmDGVFunctions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmEditConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSetConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSetAlternateConnections = new System.Windows.Forms.ToolStripMenuItem();
            this.lbZenneliaDB = new System.Windows.Forms.Label();
            this.lblAlternate = new System.Windows.Forms.Label();
            this.cbConnectionsAlternate = new System.Windows.Forms.ComboBox();
            this._tbMessages = new System.Windows.Forms.TextBox();
            this.panel = new System.Windows.Forms.Panel();
            this.gbProjectsDB = new System.Windows.Forms.GroupBox();
            this._btnDefault = new ZenneliaButton();
            this.cmdNew = new ZenneliaButton();
            this.cmdEdit1 = new ZenneliaButton();
            this.cmdCheck1 = new ZenneliaButton();
            this.cmDatabaseName.SuspendLayout();
            this.cmDGVFunctions.SuspendLayout();
            this.panel.SuspendLayout();
            this.gbProjectsDB.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmDatabaseName
            // 
            this.cmDatabaseName.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmSetZenneliaDatabaseName });
            this.cmDatabaseName.Name = "cmDatabaseName";
            resources.ApplyResources(this.cmDatabaseName, "cmDatabaseName");
            // 
            // cmSetZenneliaDatabaseName
            // 
            this.cmSetZenneliaDatabaseName.Name = "cmSetZenneliaDatabaseName";
            resources.ApplyResources(this.cmSetZenneliaDatabaseName, "cmSetZenneliaDatabaseName");
            this.cmSetZenneliaDatabaseName.Click += new System.EventHandler(this.CmSetZenneliaDatabaseName_Click);
            // 
            // cbConnectionsPrimary
            // 
            resources.ApplyResources(this.cbConnectionsPrimary, "cbConnectionsPrimary");
            this.cbConnectionsPrimary.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConnectionsPrimary.FormattingEnabled = true;
            this.cbConnectionsPrimary.Name = "cbConnectionsPrimary";
            this.cbConnectionsPrimary.SelectedIndexChanged += new System.EventHandler(this.CbConnections1_SelectedIndexChanged);
            // 
            // cmDGVFunctions
            // 
            this.cmDGVFunctions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmEditConnection, this.cmSetConnection, this.cmSetAlternateConnections });
            this.cmDGVFunctions.Name = "cmFunctions";
            resources.ApplyResources(this.cmDGVFunctions, "cmDGVFunctions");
            // 
            // cmEditConnection
            // 
            this.cmEditConnection.Name = "cmEditConnection";
            resources.ApplyResources(this.cmEditConnection, "cmEditConnection");
            // 
            // cmSetConnection
            // 
            this.cmSetConnection.Name = "cmSetConnection";
            resources.ApplyResources(this.cmSetConnection, "cmSetConnection");
            // 
            // cmSetAlternateConnections
            // 
            this.cmSetAlternateConnections.Name = "cmSetAlternateConnections";
            resources.ApplyResources(this.cmSetAlternateConnections, "cmSetAlternateConnections");
            // 
            // lbZenneliaDB
            // 
            resources.ApplyResources(this.lbZenneliaDB, "lbZenneliaDB");
            this.lbZenneliaDB.ContextMenuStrip = this.cmDatabaseName;
            this.lbZenneliaDB.Name = "lbZenneliaDB";
            // 
            // lblAlternate
            // 
            resources.ApplyResources(this.lblAlternate, "lblAlternate");
            this.lblAlternate.Name = "lblAlternate";
            // 
            // cbConnectionsAlternate
            // 
            resources.ApplyResources(this.cbConnectionsAlternate, "cbConnectionsAlternate");
            this.cbConnectionsAlternate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConnectionsAlternate.FormattingEnabled = true;
            this.cbConnectionsAlternate.Name = "cbConnectionsAlternate";
            this.cbConnectionsAlternate.SelectedIndexChanged += new System.EventHandler(this.CbConnections2_SelectedIndexChanged);
            // 
            // _tbMessages
            // 
            this._tbMessages.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._tbMessages, "_tbMessages");
            this._tbMessages.Name = "_tbMessages";
            this._tbMessages.ReadOnly = true;
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Controls.Add(this._tbMessages);
            this.panel.Name = "panel";
            // 
            // gbProjectsDB
            // 
            resources.ApplyResources(this.gbProjectsDB, "gbProjectsDB");
            this.gbProjectsDB.Controls.Add(this._btnDefault);
            this.gbProjectsDB.Controls.Add(this.cmdNew);
            this.gbProjectsDB.Controls.Add(this.cmdEdit1);
            this.gbProjectsDB.Controls.Add(this.cmdCheck1);
            this.gbProjectsDB.Controls.Add(this.lblAlternate);
            this.gbProjectsDB.Controls.Add(this.cbConnectionsAlternate);
            this.gbProjectsDB.Controls.Add(this.lbZenneliaDB);
            this.gbProjectsDB.Controls.Add(this.cbConnectionsPrimary);
            this.gbProjectsDB.Name = "gbProjectsDB";
            this.gbProjectsDB.TabStop = false;
            // 
            // _btnDefault
            // 
            resources.ApplyResources(this._btnDefault, "_btnDefault");
            this._btnDefault.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            this._btnDefault.FlatAppearance.BorderSize = 0;
            this._btnDefault.ForeColor = System.Drawing.Color.White;
            this._btnDefault.Name = "_btnDefault";
            this._btnDefault.UseVisualStyleBackColor = true;
            this._btnDefault.Click += new System.EventHandler(this._btnDefault_Click);
            // 
            // cmdNew
            // 
            resources.ApplyResources(this.cmdNew, "cmdNew");
            this.cmdNew.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            this.cmdNew.ForeColor = System.Drawing.Color.White;
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.UseVisualStyleBackColor = true;
            this.cmdNew.Click += new System.EventHandler(this.CmdNew_Click);
            // 
            // cmdEdit1
            // 
            resources.ApplyResources(this.cmdEdit1, "cmdEdit1");
            this.cmdEdit1.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            this.cmdEdit1.FlatAppearance.BorderSize = 0;
            this.cmdEdit1.ForeColor = System.Drawing.Color.White;
            this.cmdEdit1.Name = "cmdEdit1";
            this.cmdEdit1.UseVisualStyleBackColor = true;
            this.cmdEdit1.Click += new System.EventHandler(this.EditConnection_Click);
            // 
            // cmdCheck1
            // 
            resources.ApplyResources(this.cmdCheck1, "cmdCheck1");
            this.cmdCheck1.BackColor = System.Drawing.Color.FromArgb(13, 94, 164);
            this.cmdCheck1.FlatAppearance.BorderSize = 0;
            this.cmdCheck1.ForeColor = System.Drawing.Color.White;
            this.cmdCheck1.Name = "cmdCheck1";
            this.cmdCheck1.UseVisualStyleBackColor = true;
            this.cmdCheck1.Click += new System.EventHandler(this.CmdCheck1_Click);
            // 
            // DatabaseView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.gbProjectsDB);
            this.Controls.Add(this.panel);
            this.Name = "DatabaseView";
            this.Load += new System.EventHandler(this.UcDatabase_Load);
            this.cmDatabaseName.ResumeLayout(false);
            this.cmDGVFunctions.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.gbProjectsDB.ResumeLayout(false);
            this.gbProjectsDB.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
