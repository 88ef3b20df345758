using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Asked at start when the Zennelia root folder no longer exists. Yes keeps the old folder;
    /// OK takes the new folder in NewRootPath.
    /// </summary>
    public class CheckRootFolder : Form
    {
        #region Constructor

        public CheckRootFolder(string oldRootPath)
        {
            InitializeComponent();
            lbInfo.Text = "Der Zennelia-Stammordner \"" + oldRootPath + "\" wurde nicht gefunden." + System.Environment.NewLine +
                          "Wählen Sie den neuen Stammordner oder behalten Sie den bisherigen bei.";
            // The box starts with the old path, which does not exist, so OK without choosing a
            // folder only warns.
            txNewRootPath.Text = oldRootPath;
        }

        #endregion

        public string NewRootPath { get; private set; }

        #region events

        private void CmdSelectFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txNewRootPath.Text = dialog.SelectedPath;
                }
            }
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            // Only an existing folder is accepted; NewRootPath stays null until one is.
            if (!Directory.Exists(txNewRootPath.Text))
            {
                MessageBox.Show(this, "Der Ordner \"" + txNewRootPath.Text + "\" existiert nicht.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            NewRootPath = txNewRootPath.Text;
            // DialogResult is set before Close, so FormClosing sees OK and keeps it.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CmdKeep_Click(object sender, EventArgs e)
        {
            // Yes is the answer that keeps the old root folder.
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void CheckRootFolder_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window without a new folder keeps the old one.
            if (DialogResult != DialogResult.OK)
            {
                DialogResult = DialogResult.Yes;
            }
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            txNewRootPath = new TextBox();
            CmdSelectFolder = new ZenneliaButton();
            CmdOK = new ZenneliaButton();
            CmdKeep = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(456, 48);
            lbInfo.Name = "lbInfo";
            // 
            // txNewRootPath
            // 
            txNewRootPath.Location = new Point(12, 66);
            txNewRootPath.Size = new Size(410, 20);
            txNewRootPath.Name = "txNewRootPath";
            // 
            // CmdSelectFolder
            // 
            CmdSelectFolder.Location = new Point(428, 64);
            CmdSelectFolder.Size = new Size(40, 24);
            CmdSelectFolder.Name = "CmdSelectFolder";
            CmdSelectFolder.Text = "∙∙∙";
            CmdSelectFolder.Click += CmdSelectFolder_Click;
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(208, 100);
            CmdOK.Size = new Size(124, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "Übernehmen";
            CmdOK.Click += CmdOK_Click;
            // 
            // CmdKeep
            // 
            CmdKeep.Location = new Point(338, 100);
            CmdKeep.Size = new Size(130, 28);
            CmdKeep.Name = "CmdKeep";
            CmdKeep.Text = "Beibehalten";
            CmdKeep.Click += CmdKeep_Click;
            // 
            // CheckRootFolder
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(480, 140);
            Controls.Add(lbInfo);
            Controls.Add(txNewRootPath);
            Controls.Add(CmdSelectFolder);
            Controls.Add(CmdOK);
            Controls.Add(CmdKeep);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CheckRootFolder";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Zennelia-Stammordner";
            FormClosing += CheckRootFolder_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private TextBox txNewRootPath;
        private ZenneliaButton CmdSelectFolder;
        private ZenneliaButton CmdOK;
        private ZenneliaButton CmdKeep;
    }
}
