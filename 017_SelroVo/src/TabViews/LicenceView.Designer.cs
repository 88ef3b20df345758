using SelroVo.Controls;

namespace SelroVo.TabViews {
  partial class LicenceView {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenceView));
      this.lbLicenseOwner = new System.Windows.Forms.Label();
      this.lbLicenseInfo = new System.Windows.Forms.Label();
      this._panelOldLicenseSystem = new System.Windows.Forms.Panel();
      this.CmdSearch = new ZenneliaButton();
      this._btnDcDemo = new ZenneliaButton();
      this.DGVData = new SelroVo.Controls.DataGridView.ZenneliaDataGridView();
      this.CmdResetDemoTimeBounds = new ZenneliaButton();
      this.CmdLicenseManager = new ZenneliaButton();
      this.CmdDeleteSystemLicense = new ZenneliaButton();
      this._panel10Duke = new System.Windows.Forms.Panel();
      this._panelLogin = new System.Windows.Forms.Panel();
      this._btnConnect = new ZenneliaButton();
      this.label1 = new System.Windows.Forms.Label();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this._panelOldLicenseSystem.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DGVData)).BeginInit();
      this._panel10Duke.SuspendLayout();
      this._panelLogin.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // lbLicenseOwner
      // 
      resources.ApplyResources(this.lbLicenseOwner, "lbLicenseOwner");
      this.lbLicenseOwner.Name = "lbLicenseOwner";
      // 
      // lbLicenseInfo
      // 
      resources.ApplyResources(this.lbLicenseInfo, "lbLicenseInfo");
      this.lbLicenseInfo.Name = "lbLicenseInfo";
      // 
      // _panelOldLicenseSystem
      // 
      this._panelOldLicenseSystem.Controls.Add(this.lbLicenseInfo);
      this._panelOldLicenseSystem.Controls.Add(this.lbLicenseOwner);
      this._panelOldLicenseSystem.Controls.Add(this.CmdSearch);
      this._panelOldLicenseSystem.Controls.Add(this._btnDcDemo);
      this._panelOldLicenseSystem.Controls.Add(this.DGVData);
      this._panelOldLicenseSystem.Controls.Add(this.CmdResetDemoTimeBounds);
      this._panelOldLicenseSystem.Controls.Add(this.CmdLicenseManager);
      this._panelOldLicenseSystem.Controls.Add(this.CmdDeleteSystemLicense);
      resources.ApplyResources(this._panelOldLicenseSystem, "_panelOldLicenseSystem");
      this._panelOldLicenseSystem.Name = "_panelOldLicenseSystem";
      // 
      // CmdSearch
      // 
      resources.ApplyResources(this.CmdSearch, "CmdSearch");
      this.CmdSearch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this.CmdSearch.ForeColor = System.Drawing.Color.White;
      this.CmdSearch.Name = "CmdSearch";
      this.CmdSearch.UseVisualStyleBackColor = true;
      this.CmdSearch.Click += new System.EventHandler(this.CmdSearch_Click);
      // 
      // _btnDcDemo
      // 
      resources.ApplyResources(this._btnDcDemo, "_btnDcDemo");
      this._btnDcDemo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this._btnDcDemo.ForeColor = System.Drawing.Color.White;
      this._btnDcDemo.Name = "_btnDcDemo";
      this._btnDcDemo.UseVisualStyleBackColor = false;
      this._btnDcDemo.Click += new System.EventHandler(this._btnDcDemo_Click);
      // 
      // DGVData
      // 
      this.DGVData.AllowUserToAddRows = false;
      this.DGVData.AllowUserToDeleteRows = false;
      this.DGVData.AllowUserToResizeColumns = false;
      this.DGVData.AllowUserToResizeRows = false;
      resources.ApplyResources(this.DGVData, "DGVData");
      this.DGVData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DGVData.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this.DGVData.Name = "DGVData";
      this.DGVData.RowHeadersVisible = false;
      this.DGVData.SelectionChanged += new System.EventHandler(this.DGVData_SelectionChanged);
      // 
      // CmdResetDemoTimeBounds
      // 
      resources.ApplyResources(this.CmdResetDemoTimeBounds, "CmdResetDemoTimeBounds");
      this.CmdResetDemoTimeBounds.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this.CmdResetDemoTimeBounds.ForeColor = System.Drawing.Color.White;
      this.CmdResetDemoTimeBounds.Name = "CmdResetDemoTimeBounds";
      this.CmdResetDemoTimeBounds.UseVisualStyleBackColor = false;
      this.CmdResetDemoTimeBounds.Click += new System.EventHandler(this.ResetDemoTimeBounds_Click);
      // 
      // CmdLicenseManager
      // 
      resources.ApplyResources(this.CmdLicenseManager, "CmdLicenseManager");
      this.CmdLicenseManager.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this.CmdLicenseManager.ForeColor = System.Drawing.Color.White;
      this.CmdLicenseManager.Name = "CmdLicenseManager";
      this.CmdLicenseManager.UseVisualStyleBackColor = true;
      this.CmdLicenseManager.Click += new System.EventHandler(this.CmdLicenseManager_Click);
      // 
      // CmdDeleteSystemLicense
      // 
      resources.ApplyResources(this.CmdDeleteSystemLicense, "CmdDeleteSystemLicense");
      this.CmdDeleteSystemLicense.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this.CmdDeleteSystemLicense.FlatAppearance.BorderSize = 0;
      this.CmdDeleteSystemLicense.ForeColor = System.Drawing.Color.White;
      this.CmdDeleteSystemLicense.Name = "CmdDeleteSystemLicense";
      this.CmdDeleteSystemLicense.UseVisualStyleBackColor = false;
      this.CmdDeleteSystemLicense.Click += new System.EventHandler(this.CmdDeleteSystemLicense_Click);
      // 
      // _panel10Duke
      // 
      resources.ApplyResources(this._panel10Duke, "_panel10Duke");
      this._panel10Duke.Controls.Add(this._panelLogin);
      this._panel10Duke.Controls.Add(this.pictureBox1);
      this._panel10Duke.Name = "_panel10Duke";
      this._panel10Duke.Resize += new System.EventHandler(this._panel10Duke_Resize);
      // 
      // _panelLogin
      // 
      this._panelLogin.Controls.Add(this._btnConnect);
      this._panelLogin.Controls.Add(this.label1);
      resources.ApplyResources(this._panelLogin, "_panelLogin");
      this._panelLogin.Name = "_panelLogin";
      // 
      // _btnConnect
      // 
      this._btnConnect.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
      this._btnConnect.FlatAppearance.BorderSize = 0;
      resources.ApplyResources(this._btnConnect, "_btnConnect");
      this._btnConnect.ForeColor = System.Drawing.Color.White;
      this._btnConnect.Name = "_btnConnect";
      this._btnConnect.UseVisualStyleBackColor = true;
      this._btnConnect.Click += new System.EventHandler(this._btnConnect_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = global::SelroVo.Properties.Resources.dormerio_connect;
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // LicenceView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this._panel10Duke);
      this.Controls.Add(this._panelOldLicenseSystem);
      this.Name = "LicenceView";
      this.Load += new System.EventHandler(this.UcLicense_Load);
      this._panelOldLicenseSystem.ResumeLayout(false);
      this._panelOldLicenseSystem.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DGVData)).EndInit();
      this._panel10Duke.ResumeLayout(false);
      this._panel10Duke.PerformLayout();
      this._panelLogin.ResumeLayout(false);
      this._panelLogin.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private SelroVo.Controls.DataGridView.ZenneliaDataGridView DGVData;
    private System.Windows.Forms.Label lbLicenseOwner;
    private System.Windows.Forms.Label lbLicenseInfo;
    private ZenneliaButton CmdSearch;
    private ZenneliaButton CmdLicenseManager;
    private ZenneliaButton CmdDeleteSystemLicense;
    private ZenneliaButton _btnDcDemo;
    private ZenneliaButton CmdResetDemoTimeBounds;
    private System.Windows.Forms.Panel _panelOldLicenseSystem;
    private System.Windows.Forms.Panel _panel10Duke;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label label1;
    private ZenneliaButton _btnConnect;
    private System.Windows.Forms.Panel _panelLogin;
  }
}
