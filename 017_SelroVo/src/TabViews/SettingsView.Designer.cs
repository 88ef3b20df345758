namespace SelroVo.TabViews
{
    partial class SettingsView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsView));
            this.DGVData = new SelroVo.Controls.DataGridView.ZenneliaDataGridView();
            this.cmFunctions = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.DGVData)).BeginInit();
            this.SuspendLayout();
            // 
            // DGVData
            // 
            resources.ApplyResources(this.DGVData, "DGVData");
            this.DGVData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVData.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.DGVData.Name = "DGVData";
            this.DGVData.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVData_CellEnter);
            this.DGVData.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DGVData_CellMouseClick);
            this.DGVData.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DGVData_CellMouseDown);
            this.DGVData.Scroll += new System.Windows.Forms.ScrollEventHandler(this.DGVData_Scroll);
            // 
            // cmFunctions
            // 
            this.cmFunctions.Name = "cmFunctions";
            resources.ApplyResources(this.cmFunctions, "cmFunctions");
            // 
            // SettingsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.DGVData);
            this.Name = "SettingsView";
            this.Load += new System.EventHandler(this.UcPersonalSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DGVData)).EndInit();
            this.ResumeLayout(false);
        }

        private SelroVo.Controls.DataGridView.ZenneliaDataGridView DGVData;
        private System.Windows.Forms.ContextMenuStrip cmFunctions;
    }
}
