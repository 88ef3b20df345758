using System;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;
using SelroVo.Registry;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Chooses the local installation folder (a folder kept by the sync service, marked by
    /// ZenneliaSync.Controlled.txt) that is used instead of the download server.
    /// </summary>
    public class LocalInstallationServer : Form
    {
        #region Member

        private string _folderAtStart;
        private bool _enabledAtStart;

        #endregion

        #region Constructor

        public LocalInstallationServer()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Raised when the folder or its use has been changed in any instance of this dialog.
        /// </summary>
        public static event EventHandler LocalInstallationServerChanged;

        #region events

        private void LocalInstallationServer_Load(object sender, EventArgs e)
        {
            // The values as they were on opening are kept so that OK raises the change event only
            // on a real change. A missing folder value counts as empty.
            _folderAtStart = Functions.GetZenneliaCuManagement(Constants.RegItemDownloadLocal) ?? string.Empty;
            _enabledAtStart = LocalServer.IsEnabled();

            txFolder.Text = _folderAtStart;
            chkEnabled.Checked = _enabledAtStart;
        }

        private void CmdSelectFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txFolder.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txFolder.Text = dialog.SelectedPath;
                    // Choosing a folder also turns its use on, so OK then requires the marker file
                    // in that folder.
                    chkEnabled.Checked = true;
                }
            }
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            string folder = txFolder.Text.Trim();
            bool enabled = chkEnabled.Checked;

            // The folder is checked only while its use is on. When it is off, any text, even an
            // empty one, is saved.
            if (enabled && !LocalServer.IsAllowed(folder, true))
            {
                MessageBox.Show(this, "Der Ordner ist kein lokaler Installationsordner: die Datei ZenneliaSync.Controlled.txt fehlt.",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocal, folder);
            Functions.SetZenneliaCuManagement(Constants.RegItemDownloadLocalEnabled, enabled ? 1 : 0);

            DialogResult = DialogResult.OK;
            Close();

            // The event is static and raised after Close with a null sender. Every subscriber
            // hears it, not only the owner of this instance.
            if (folder != _folderAtStart || enabled != _enabledAtStart)
            {
                LocalInstallationServerChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            txFolder = new TextBox();
            CmdSelectFolder = new ZenneliaButton();
            chkEnabled = new CheckBox();
            CmdOK = new ZenneliaButton();
            CmdCancel = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(456, 36);
            lbInfo.Name = "lbInfo";
            lbInfo.Text = "Ordner, aus dem Releases und Patches statt vom Downloadserver installiert werden (lokaler Installationsserver):";
            // 
            // txFolder
            // 
            txFolder.Location = new Point(12, 54);
            txFolder.Size = new Size(410, 20);
            txFolder.Name = "txFolder";
            // 
            // CmdSelectFolder
            // 
            CmdSelectFolder.Location = new Point(428, 52);
            CmdSelectFolder.Size = new Size(40, 24);
            CmdSelectFolder.Name = "CmdSelectFolder";
            CmdSelectFolder.Text = "∙∙∙";
            CmdSelectFolder.Click += CmdSelectFolder_Click;
            // 
            // chkEnabled
            // 
            chkEnabled.AutoSize = true;
            chkEnabled.Location = new Point(12, 84);
            chkEnabled.Name = "chkEnabled";
            chkEnabled.Text = "Lokalen Installationsordner verwenden";
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(262, 116);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // CmdCancel
            // 
            CmdCancel.Location = new Point(368, 116);
            CmdCancel.Size = new Size(100, 28);
            CmdCancel.Name = "CmdCancel";
            CmdCancel.Text = "Abbrechen";
            CmdCancel.Click += CmdCancel_Click;
            // 
            // LocalInstallationServer
            // 
            AcceptButton = CmdOK;
            CancelButton = CmdCancel;
            BackColor = Color.White;
            ClientSize = new Size(480, 156);
            Controls.Add(lbInfo);
            Controls.Add(txFolder);
            Controls.Add(CmdSelectFolder);
            Controls.Add(chkEnabled);
            Controls.Add(CmdOK);
            Controls.Add(CmdCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LocalInstallationServer";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Lokaler Installationsordner";
            Load += LocalInstallationServer_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private TextBox txFolder;
        private ZenneliaButton CmdSelectFolder;
        private CheckBox chkEnabled;
        private ZenneliaButton CmdOK;
        private ZenneliaButton CmdCancel;
    }
}
