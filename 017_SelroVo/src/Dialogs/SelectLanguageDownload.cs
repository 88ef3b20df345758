/*
 * Asks which languages to download through a three-entry drop-down list. The choice is exposed as
 * two public flags and the button pressed as DialogResult.
 */
using System;
using System.Windows.Forms;

using SelroVo.Helper;

namespace SelroVo.Dialogs
{
    using SelroVo.Controls;

    public partial class SelectLanguageDownload : System.Windows.Forms.Form
    {
        /// <summary>
        /// Both flags are recomputed on every selection change. The caller reads them after the
        /// dialog returns OK.
        /// </summary>
        public bool DownloadGerman;
        public bool DownloadEnglish;

        public SelectLanguageDownload()
        {
            this.InitializeComponent();
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void _btnOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void _cboSelectDownloads_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With the DropDownList style the index is -1 only when the selection has been
            // cleared.
            this._btnOk.Enabled = this._cboSelectDownloads.SelectedIndex != -1;
            this.DownloadGerman = false;
            this.DownloadEnglish = false;

            // Index 0 sets only German, index 1 sets only English, and index 2 sets both.
            if(this._cboSelectDownloads.SelectedIndex == 0 || this._cboSelectDownloads.SelectedIndex == 2)
            {
                this.DownloadGerman = true;
            }

            if(this._cboSelectDownloads.SelectedIndex == 1 || this._cboSelectDownloads.SelectedIndex == 2)
            {
                this.DownloadEnglish = true;
            }
        }

        private void SelectLanguageDownload_Load(object sender, EventArgs e)
        {
            // Setting the index raises SelectedIndexChanged, so OK is enabled and DownloadGerman
            // is true before the user touches anything.
            this._cboSelectDownloads.SelectedIndex = 0;
        }
    }
}
