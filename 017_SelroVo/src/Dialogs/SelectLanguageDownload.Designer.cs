using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class SelectLanguageDownload
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelroVo.Dialogs.SelectLanguageDownload));
            this._btnCancel = new SelroVo.Controls.ZenneliaButton();
            this._btnOk = new SelroVo.Controls.ZenneliaButton();
            this._cboSelectDownloads = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _btnCancel
            // 
            this._btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.ForeColor = System.Drawing.Color.White;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // _btnOk
            // 
            this._btnOk.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(94)))), ((int)(((byte)(164)))));
            resources.ApplyResources(this._btnOk, "_btnOk");
            this._btnOk.ForeColor = System.Drawing.Color.White;
            this._btnOk.Name = "_btnOk";
            this._btnOk.UseVisualStyleBackColor = true;
            this._btnOk.Click += new System.EventHandler(this._btnOk_Click);
            // 
            // _cboSelectDownloads
            // 
            this._cboSelectDownloads.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboSelectDownloads.FormattingEnabled = true;
            this._cboSelectDownloads.Items.AddRange(new object[] {
            resources.GetString("_cboSelectDownloads.Items"),
            resources.GetString("_cboSelectDownloads.Items1"),
            resources.GetString("_cboSelectDownloads.Items2")});
            resources.ApplyResources(this._cboSelectDownloads, "_cboSelectDownloads");
            this._cboSelectDownloads.Name = "_cboSelectDownloads";
            this._cboSelectDownloads.SelectedIndexChanged += new System.EventHandler(this._cboSelectDownloads_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // SelectLanguageDownload
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.label1);
            this.Controls.Add(this._cboSelectDownloads);
            this.Controls.Add(this._btnOk);
            this.Controls.Add(this._btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "SelectLanguageDownload";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SelectLanguageDownload_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private ZenneliaButton _btnCancel;
        private ZenneliaButton _btnOk;
        private ComboBox _cboSelectDownloads;
        private Label label1;
    }
}
