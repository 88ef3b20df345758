namespace SelroVo.TabViews
{
    partial class ServiceView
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceView));
            this._tbMessages = new System.Windows.Forms.TextBox();
            this._panelMessages = new System.Windows.Forms.Panel();
            this._panelCategories = new System.Windows.Forms.Panel();
            this._loadingWindow = new SelroVo.Controls.LoadingWindow();
            this._panelControls = new System.Windows.Forms.FlowLayoutPanel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._btnMaintainance = new System.Windows.Forms.Button();
            this._btnInstallation = new System.Windows.Forms.Button();
            this._btnPatches = new System.Windows.Forms.Button();
            this._panelMessages.SuspendLayout();
            this._panelCategories.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tbMessages
            // 
            this._tbMessages.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._tbMessages, "_tbMessages");
            this._tbMessages.Name = "_tbMessages";
            this._tbMessages.ReadOnly = true;
            // 
            // _panelMessages
            // 
            resources.ApplyResources(this._panelMessages, "_panelMessages");
            this._panelMessages.Controls.Add(this._tbMessages);
            this._panelMessages.Name = "_panelMessages";
            // 
            // _panelCategories
            // 
            resources.ApplyResources(this._panelCategories, "_panelCategories");
            this._panelCategories.Controls.Add(this._loadingWindow);
            this._panelCategories.Controls.Add(this._panelControls);
            this._panelCategories.Name = "_panelCategories";
            // 
            // _loadingWindow
            // 
            this._loadingWindow.BackColor = System.Drawing.Color.White;
            this._loadingWindow.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._loadingWindow.Loading = true;
            this._loadingWindow.LoadingText = "";
            resources.ApplyResources(this._loadingWindow, "_loadingWindow");
            this._loadingWindow.Name = "_loadingWindow";
            // 
            // _panelControls
            // 
            resources.ApplyResources(this._panelControls, "_panelControls");
            this._panelControls.Name = "_panelControls";
            // 
            // panelButtons
            // 
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelButtons.Controls.Add(this.tableLayoutPanel1);
            this.panelButtons.Name = "panelButtons";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._btnMaintainance, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._btnInstallation, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._btnPatches, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _btnMaintainance
            // 
            this._btnMaintainance.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this._btnMaintainance, "_btnMaintainance");
            this._btnMaintainance.FlatAppearance.BorderSize = 0;
            this._btnMaintainance.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this._btnMaintainance.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this._btnMaintainance.ForeColor = System.Drawing.Color.Black;
            this._btnMaintainance.Name = "_btnMaintainance";
            this._btnMaintainance.UseVisualStyleBackColor = false;
            this._btnMaintainance.Click += new System.EventHandler(this._btnMaintainance_Click);
            // 
            // _btnInstallation
            // 
            this._btnInstallation.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this._btnInstallation, "_btnInstallation");
            this._btnInstallation.FlatAppearance.BorderSize = 0;
            this._btnInstallation.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this._btnInstallation.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this._btnInstallation.ForeColor = System.Drawing.Color.Black;
            this._btnInstallation.Name = "_btnInstallation";
            this._btnInstallation.UseVisualStyleBackColor = false;
            this._btnInstallation.Click += new System.EventHandler(this.btnInstallation_Click);
            // 
            // _btnPatches
            // 
            this._btnPatches.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._btnPatches, "_btnPatches");
            this._btnPatches.FlatAppearance.BorderSize = 0;
            this._btnPatches.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this._btnPatches.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this._btnPatches.ForeColor = System.Drawing.Color.DarkOrange;
            this._btnPatches.Name = "_btnPatches";
            this._btnPatches.UseVisualStyleBackColor = false;
            this._btnPatches.Click += new System.EventHandler(this._btnPatches_Click);
            // 
            // ServiceView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this._panelCategories);
            this.Controls.Add(this._panelMessages);
            this.Name = "ServiceView";
            this.Load += new System.EventHandler(this.UcService_Load);
            this._panelMessages.ResumeLayout(false);
            this._panelMessages.PerformLayout();
            this._panelCategories.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TextBox _tbMessages;
        private System.Windows.Forms.Panel _panelMessages;
        private System.Windows.Forms.Panel _panelCategories;
        private SelroVo.Controls.LoadingWindow _loadingWindow;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button _btnMaintainance;
        private System.Windows.Forms.Button _btnInstallation;
        private System.Windows.Forms.Button _btnPatches;
        private System.Windows.Forms.FlowLayoutPanel _panelControls;
    }
}
