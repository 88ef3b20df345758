namespace Zennelia.InstallSync
{
    partial class MainForm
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
            this._progressBar = new Zennelia.InstallSync.Helper.LabeledProgressbar();
            this._lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _progressBar
            // 
            this._progressBar.DisplayStyle = Zennelia.InstallSync.Helper.ProgressBarDisplayText.CustomText;
            this._progressBar.Location = new System.Drawing.Point(12, 12);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(460, 28);
            this._progressBar.TabIndex = 0;
            // 
            // _lblStatus
            // 
            this._lblStatus.Location = new System.Drawing.Point(12, 50);
            this._lblStatus.Name = "_lblStatus";
            this._lblStatus.Size = new System.Drawing.Size(460, 60);
            this._lblStatus.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 121);
            this.Controls.Add(this._lblStatus);
            this.Controls.Add(this._progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zennelia Install Sync";
            this.ResumeLayout(false);
        }

        #endregion

        private Zennelia.InstallSync.Helper.LabeledProgressbar _progressBar;
        private System.Windows.Forms.Label _lblStatus;
    }
}
