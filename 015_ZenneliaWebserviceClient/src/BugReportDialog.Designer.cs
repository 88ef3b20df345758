namespace Zennelia.Webservice.Client
{
    partial class BugReportDialog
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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugReportDialog));
            this._tbErrorReport = new System.Windows.Forms.TextBox();
            this._header = new System.Windows.Forms.Label();
            this._errorIcon = new System.Windows.Forms.Label();
            this._btnOK = new System.Windows.Forms.Button();
            this._labelYourData = new System.Windows.Forms.Label();
            this.labelErrorReporting = new System.Windows.Forms.Label();
            this._pleaseSendLabel = new System.Windows.Forms.Label();
            this._lbDocumentState = new System.Windows.Forms.Label();
            this._btnTrySave = new System.Windows.Forms.Button();
            this._btnShowDetails = new System.Windows.Forms.Button();
            this._btnSend = new System.Windows.Forms.Button();
            this._chkboxAttachData = new System.Windows.Forms.CheckBox();
            this._chkboxAttachCfg = new System.Windows.Forms.CheckBox();
            this._busyIcon = new System.Windows.Forms.Label();
            this._tbDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._chkboxAttachScreenshot = new System.Windows.Forms.CheckBox();
            this._checkboxAcceptSend = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _tbErrorReport
            // 
            resources.ApplyResources(this._tbErrorReport, "_tbErrorReport");
            this._tbErrorReport.Name = "_tbErrorReport";
            // 
            // _header
            // 
            this._header.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._header, "_header");
            this._header.Name = "_header";
            // 
            // _errorIcon
            // 
            this._errorIcon.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._errorIcon, "_errorIcon");
            this._errorIcon.Image = global::Zennelia.Webservice.Client.Properties.Resources.AllAnnotations_RedWarning_48x48;
            this._errorIcon.Name = "_errorIcon";
            // 
            // _btnOK
            // 
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            this._btnOK.Click += new System.EventHandler(this._btnQuit_Click);
            // 
            // _labelYourData
            // 
            resources.ApplyResources(this._labelYourData, "_labelYourData");
            this._labelYourData.Name = "_labelYourData";
            // 
            // labelErrorReporting
            // 
            resources.ApplyResources(this.labelErrorReporting, "labelErrorReporting");
            this.labelErrorReporting.Name = "labelErrorReporting";
            // 
            // _pleaseSendLabel
            // 
            resources.ApplyResources(this._pleaseSendLabel, "_pleaseSendLabel");
            this._pleaseSendLabel.Name = "_pleaseSendLabel";
            // 
            // _lbDocumentState
            // 
            resources.ApplyResources(this._lbDocumentState, "_lbDocumentState");
            this._lbDocumentState.Name = "_lbDocumentState";
            // 
            // _btnTrySave
            // 
            resources.ApplyResources(this._btnTrySave, "_btnTrySave");
            this._btnTrySave.BackColor = System.Drawing.Color.OliveDrab;
            this._btnTrySave.FlatAppearance.BorderSize = 0;
            this._btnTrySave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 64, 0);
            this._btnTrySave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Green;
            this._btnTrySave.ForeColor = System.Drawing.Color.White;
            this._btnTrySave.Name = "_btnTrySave";
            this._btnTrySave.UseVisualStyleBackColor = false;
            this._btnTrySave.Click += new System.EventHandler(this._btnTrySave_Click);
            // 
            // _btnShowDetails
            // 
            resources.ApplyResources(this._btnShowDetails, "_btnShowDetails");
            this._btnShowDetails.Image = global::Zennelia.Webservice.Client.Properties.Resources.DoubleArrowDown_16x16;
            this._btnShowDetails.Name = "_btnShowDetails";
            this._btnShowDetails.UseVisualStyleBackColor = true;
            this._btnShowDetails.Click += new System.EventHandler(this._btnShowDetails_Click);
            // 
            // _btnSend
            // 
            resources.ApplyResources(this._btnSend, "_btnSend");
            this._btnSend.Name = "_btnSend";
            this._btnSend.UseVisualStyleBackColor = true;
            this._btnSend.Click += new System.EventHandler(this._btnSend_Click);
            // 
            // _chkboxAttachData
            // 
            resources.ApplyResources(this._chkboxAttachData, "_chkboxAttachData");
            this._chkboxAttachData.Checked = true;
            this._chkboxAttachData.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkboxAttachData.Name = "_chkboxAttachData";
            this._chkboxAttachData.UseVisualStyleBackColor = true;
            // 
            // _chkboxAttachCfg
            // 
            resources.ApplyResources(this._chkboxAttachCfg, "_chkboxAttachCfg");
            this._chkboxAttachCfg.Checked = true;
            this._chkboxAttachCfg.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkboxAttachCfg.Name = "_chkboxAttachCfg";
            this._chkboxAttachCfg.UseVisualStyleBackColor = true;
            // 
            // _busyIcon
            // 
            resources.ApplyResources(this._busyIcon, "_busyIcon");
            this._busyIcon.BackColor = System.Drawing.Color.White;
            this._busyIcon.Image = global::Zennelia.Webservice.Client.Properties.Resources.ReportServer;
            this._busyIcon.Name = "_busyIcon";
            // 
            // _tbDescription
            // 
            this._tbDescription.AcceptsReturn = true;
            resources.ApplyResources(this._tbDescription, "_tbDescription");
            this._tbDescription.Name = "_tbDescription";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _chkboxAttachScreenshot
            // 
            resources.ApplyResources(this._chkboxAttachScreenshot, "_chkboxAttachScreenshot");
            this._chkboxAttachScreenshot.Checked = true;
            this._chkboxAttachScreenshot.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkboxAttachScreenshot.Name = "_chkboxAttachScreenshot";
            this._chkboxAttachScreenshot.UseVisualStyleBackColor = true;
            // 
            // _checkboxAcceptSend
            // 
            resources.ApplyResources(this._checkboxAcceptSend, "_checkboxAcceptSend");
            this._checkboxAcceptSend.Checked = true;
            this._checkboxAcceptSend.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkboxAcceptSend.Name = "_checkboxAcceptSend";
            this._checkboxAcceptSend.UseVisualStyleBackColor = true;
            this._checkboxAcceptSend.CheckedChanged += new System.EventHandler(this._cbAccept_CheckedChanged);
            // 
            // BugReportDialog
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this._checkboxAcceptSend);
            this.Controls.Add(this._chkboxAttachScreenshot);
            this.Controls.Add(this._busyIcon);
            this.Controls.Add(this._btnSend);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._btnShowDetails);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._tbDescription);
            this.Controls.Add(this._errorIcon);
            this.Controls.Add(this._header);
            this.Controls.Add(this._tbErrorReport);
            this.Controls.Add(this._chkboxAttachCfg);
            this.Controls.Add(this._labelYourData);
            this.Controls.Add(this._lbDocumentState);
            this.Controls.Add(this._chkboxAttachData);
            this.Controls.Add(this._btnTrySave);
            this.Controls.Add(this._pleaseSendLabel);
            this.Controls.Add(this.labelErrorReporting);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BugReportDialog";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.BugReportDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.TextBox _tbErrorReport;
        private System.Windows.Forms.Label _header;
        private System.Windows.Forms.Label _errorIcon;
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Label _labelYourData;
        private System.Windows.Forms.Label labelErrorReporting;
        private System.Windows.Forms.Label _pleaseSendLabel;
        private System.Windows.Forms.Label _lbDocumentState;
        private System.Windows.Forms.Button _btnTrySave;
        private System.Windows.Forms.Button _btnShowDetails;
        private System.Windows.Forms.Button _btnSend;
        private System.Windows.Forms.CheckBox _chkboxAttachData;
        private System.Windows.Forms.CheckBox _chkboxAttachCfg;
        private System.Windows.Forms.Label _busyIcon;
        private System.Windows.Forms.TextBox _tbDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox _chkboxAttachScreenshot;
        private System.Windows.Forms.CheckBox _checkboxAcceptSend;
    }
}
