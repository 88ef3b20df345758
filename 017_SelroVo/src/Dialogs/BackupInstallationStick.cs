using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using SelroVo.Controls;
using SelroVo.Helper;
using SelroVo.Installation;
using SelroVo.IO;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Copies the downloaded installation files of the active release (and its side
    /// installations) from the installation cache to a USB stick, with a label file naming the
    /// release, so the stick can later serve as installation source.
    /// </summary>
    public class BackupInstallationStick : Form
    {
        #region Member

        private string _releaseName;

        #endregion

        #region Constructor

        public BackupInstallationStick()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void BackupInstallationStick_Load(object sender, EventArgs e)
        {
            // The release name is read once, at load; both the file filter and the label file use
            // it.
            _releaseName = Release.GetInstalledReleaseName();
            lbRelease.Text = "Release: " + _releaseName;
            // The target starts as the removable disk that was found, which may be empty.
            txTarget.Text = Common.GetRemovableDisk();
        }

        private void CmdSelectFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txTarget.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txTarget.Text = dialog.SelectedPath;
                }
            }
        }

        private void CmdCopy_Click(object sender, EventArgs e)
        {
            string target = txTarget.Text;
            if (string.IsNullOrEmpty(target) || !Directory.Exists(target))
            {
                MessageBox.Show(this, "Bitte wählen Sie einen vorhandenen Zielordner (USB-Stick).", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            List<string> files = GetInstallationFiles(_releaseName);
            if (!files.Any())
            {
                MessageBox.Show(this, "Im Installationscache liegen keine Installationsdateien für " + _releaseName + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The button stays disabled while copying, so a second copy cannot start.
            CmdCopy.Enabled = false;
            _progressBar.Maximum = files.Count;
            _progressBar.Value = 0;

            // Copying runs off the UI thread, so the progress bar and the messages are reached
            // through Invoke.
            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < files.Count; i++)
                {
                    // Files with the same name overwrite each other on the target.
                    File.Copy(files[i], Path.Combine(target, Path.GetFileName(files[i])), true);
                    // The bar shows the count of copied files, 1 to files.Count, and reaches
                    // Maximum with the last file.
                    int done = i + 1;
                    Invoke(new Action(() => _progressBar.Value = done));
                }

                // The label file is written only after every file is copied, so a failed copy
                // leaves no label.
                File.WriteAllLines(Path.Combine(target, Constants.LabelFilePublic), new[] { _releaseName });
            }).ContinueWith(task =>
            {
                Invoke(new Action(() =>
                {
                    CmdCopy.Enabled = true;
                    if (task.Exception != null)
                    {
                        // task.Exception is an AggregateException; its InnerException holds the
                        // failure from the copy.
                        Logging.Default.Error(task.Exception.InnerException);
                        MessageBox.Show(this, task.Exception.InnerException.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    MessageBox.Show(this, "Die Installationsdateien wurden kopiert.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                }));
            });
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// The files in the installation cache whose names contain the release name or the name
        /// of one of its side installations.
        /// </summary>
        private static List<string> GetInstallationFiles(string releaseName)
        {
            string cacheFolder = Directories.GetInstallationCacheFolder();
            // With no release name or no cache folder the list is empty, which shows the "no
            // files" message.
            if (string.IsNullOrEmpty(releaseName) || !Directory.Exists(cacheFolder))
            {
                return new List<string>();
            }

            List<string> names = new List<string> { releaseName };
            if (Zennelia.SideInstallation.GetSideInstallationsForReleaseName(releaseName, out IEnumerable<string> sideInstallations))
            {
                names.AddRange(sideInstallations);
            }

            // Only files directly in the cache folder are searched, with a case-insensitive
            // substring match. "Rel5" matches "setup_rel5.msi" but also "setup_rel50.msi".
            return Directory.GetFiles(cacheFolder)
                .Where(f => names.Any(n => Path.GetFileName(f).IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToList();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbRelease = new Label();
            lbTarget = new Label();
            txTarget = new TextBox();
            CmdSelectFolder = new ZenneliaButton();
            _progressBar = new ZenneliaProgressBar();
            CmdCopy = new ZenneliaButton();
            CmdCancel = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbRelease
            // 
            lbRelease.Location = new Point(12, 12);
            lbRelease.Size = new Size(456, 20);
            lbRelease.Name = "lbRelease";
            // 
            // lbTarget
            // 
            lbTarget.Location = new Point(12, 40);
            lbTarget.Size = new Size(456, 20);
            lbTarget.Name = "lbTarget";
            lbTarget.Text = "Ziel (USB-Stick):";
            // 
            // txTarget
            // 
            txTarget.Location = new Point(12, 64);
            txTarget.Size = new Size(410, 20);
            txTarget.Name = "txTarget";
            // 
            // CmdSelectFolder
            // 
            CmdSelectFolder.Location = new Point(428, 62);
            CmdSelectFolder.Size = new Size(40, 24);
            CmdSelectFolder.Name = "CmdSelectFolder";
            CmdSelectFolder.Text = "∙∙∙";
            CmdSelectFolder.Click += CmdSelectFolder_Click;
            // 
            // _progressBar
            // 
            _progressBar.Location = new Point(12, 96);
            _progressBar.Size = new Size(456, 16);
            _progressBar.Name = "_progressBar";
            // 
            // CmdCopy
            // 
            CmdCopy.Location = new Point(262, 124);
            CmdCopy.Size = new Size(100, 28);
            CmdCopy.Name = "CmdCopy";
            CmdCopy.Text = "Kopieren";
            CmdCopy.Click += CmdCopy_Click;
            // 
            // CmdCancel
            // 
            CmdCancel.Location = new Point(368, 124);
            CmdCancel.Size = new Size(100, 28);
            CmdCancel.Name = "CmdCancel";
            CmdCancel.Text = "Schließen";
            CmdCancel.Click += CmdCancel_Click;
            // 
            // BackupInstallationStick
            // 
            CancelButton = CmdCancel;
            BackColor = Color.White;
            ClientSize = new Size(480, 164);
            Controls.Add(lbRelease);
            Controls.Add(lbTarget);
            Controls.Add(txTarget);
            Controls.Add(CmdSelectFolder);
            Controls.Add(_progressBar);
            Controls.Add(CmdCopy);
            Controls.Add(CmdCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BackupInstallationStick";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Installation auf USB-Stick sichern";
            Load += BackupInstallationStick_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbRelease;
        private Label lbTarget;
        private TextBox txTarget;
        private ZenneliaButton CmdSelectFolder;
        private ZenneliaProgressBar _progressBar;
        private ZenneliaButton CmdCopy;
        private ZenneliaButton CmdCancel;
    }
}
