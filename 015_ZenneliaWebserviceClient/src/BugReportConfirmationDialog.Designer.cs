namespace Zennelia.Webservice.Client
{
    partial class BugReportConfirmationDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugReportConfirmationDialog));
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtText = new System.Windows.Forms.TextBox();
            this.updatePanel = new System.Windows.Forms.Panel();
            this.cBUpdate = new System.Windows.Forms.CheckBox();
            this._lblUpdateAvailable = new System.Windows.Forms.Label();
            this._lblAvailableRelease = new System.Windows.Forms.Label();
            this._lblInstalled = new System.Windows.Forms.Label();
            this._lbAvailable = new System.Windows.Forms.Label();
            this._lblInstalledRelease = new System.Windows.Forms.Label();
            this.cBoxCallback = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.updatePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.txtText);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // txtText
            // 
            this.txtText.BackColor = System.Drawing.Color.White;
            this.txtText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtText, "txtText");
            this.txtText.Name = "txtText";
            this.txtText.ReadOnly = true;
            // 
            // updatePanel
            // 
            resources.ApplyResources(this.updatePanel, "updatePanel");
            this.updatePanel.Controls.Add(this.cBUpdate);
            this.updatePanel.Controls.Add(this._lblUpdateAvailable);
            this.updatePanel.Controls.Add(this._lblAvailableRelease);
            this.updatePanel.Controls.Add(this._lblInstalled);
            this.updatePanel.Controls.Add(this._lbAvailable);
            this.updatePanel.Controls.Add(this._lblInstalledRelease);
            this.updatePanel.Name = "updatePanel";
            // 
            // cBUpdate
            // 
            resources.ApplyResources(this.cBUpdate, "cBUpdate");
            this.cBUpdate.Name = "cBUpdate";
            this.cBUpdate.UseVisualStyleBackColor = true;
            this.cBUpdate.CheckedChanged += new System.EventHandler(this.cBUpdate_CheckedChanged);
            // 
            // _lblUpdateAvailable
            // 
            resources.ApplyResources(this._lblUpdateAvailable, "_lblUpdateAvailable");
            this._lblUpdateAvailable.ForeColor = System.Drawing.Color.Orange;
            this._lblUpdateAvailable.Name = "_lblUpdateAvailable";
            // 
            // _lblAvailableRelease
            // 
            resources.ApplyResources(this._lblAvailableRelease, "_lblAvailableRelease");
            this._lblAvailableRelease.ForeColor = System.Drawing.Color.Black;
            this._lblAvailableRelease.Name = "_lblAvailableRelease";
            // 
            // _lblInstalled
            // 
            resources.ApplyResources(this._lblInstalled, "_lblInstalled");
            this._lblInstalled.ForeColor = System.Drawing.Color.Black;
            this._lblInstalled.Name = "_lblInstalled";
            // 
            // _lbAvailable
            // 
            resources.ApplyResources(this._lbAvailable, "_lbAvailable");
            this._lbAvailable.ForeColor = System.Drawing.Color.Black;
            this._lbAvailable.Name = "_lbAvailable";
            // 
            // _lblInstalledRelease
            // 
            resources.ApplyResources(this._lblInstalledRelease, "_lblInstalledRelease");
            this._lblInstalledRelease.ForeColor = System.Drawing.Color.Black;
            this._lblInstalledRelease.Name = "_lblInstalledRelease";
            // 
            // cBoxCallback
            // 
            resources.ApplyResources(this.cBoxCallback, "cBoxCallback");
            this.cBoxCallback.Name = "cBoxCallback";
            this.cBoxCallback.UseVisualStyleBackColor = true;
            this.cBoxCallback.CheckedChanged += new System.EventHandler(this.cBoxCallback_CheckedChanged);
            // 
            // BugReportConfirmationDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cBoxCallback);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.updatePanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BugReportConfirmationDialog";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.BugReportConfirmationDialog_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.updatePanel.ResumeLayout(false);
            this.updatePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox txtText;
        private System.Windows.Forms.Panel updatePanel;
        private System.Windows.Forms.Label _lblUpdateAvailable;
        private System.Windows.Forms.Label _lblAvailableRelease;
        private System.Windows.Forms.Label _lblInstalled;
        private System.Windows.Forms.Label _lbAvailable;
        private System.Windows.Forms.Label _lblInstalledRelease;
        private System.Windows.Forms.CheckBox cBoxCallback;
        private System.Windows.Forms.CheckBox cBUpdate;
    }
}
