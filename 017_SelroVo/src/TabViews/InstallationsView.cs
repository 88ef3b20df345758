using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelroVo.Controls;
using SelroVo.Controls.DataGridView;
using SelroVo.Dialogs;
using SelroVo.Installation;
using SelroVo.IO;
using SelroVo.Models;

namespace SelroVo.TabViews
{
    /// <summary>
    /// The installed releases: activate one, or uninstall one that is not active.
    /// </summary>
    public class InstallationsView : UserControl, IZenneliaUserControl
    {
        /// <summary>
        /// These names are shared by the Columns.Add calls and every Cells[...] lookup, so renaming
        /// one side alone breaks the lookups.
        /// </summary>
        private const string ColRelease = "release";
        private const string ColFolder = "folder";
        private const string ColState = "state";

        private ZenneliaDataGridView DGVReleases;
        private Panel panelButtons;
        private ZenneliaButton cmdActivate;
        private ZenneliaButton cmdUninstall;

        public InstallationsView()
        {
            // Must run before InitData, which fills DGVReleases and sets the buttons.
            InitializeComponent();
            InitData();
        }

        /// <summary>
        /// The label files (Label.ID, first line = release name) of the releases installed in the
        /// installation folder. Side installations are left out unless asked for.
        /// </summary>
        public static IEnumerable<string> GetInstalledReleaseList(bool withSideInstallations)
        {
            string installationPath = Directories.GetInstallationPath();
            // An unset or missing installation folder gives an empty list instead of letting
            // GetDirectories throw.
            if (string.IsNullOrEmpty(installationPath) || !Directory.Exists(installationPath))
            {
                return new List<string>();
            }

            return Directory.GetDirectories(installationPath)
                .Select(folder => Path.Combine(folder, Constants.LabelFileInstallation))
                .Where(File.Exists)
                .Where(label => withSideInstallations || !Zennelia.SideInstallation.IsSideInstallation(ReadReleaseName(label)))
                .ToList();
        }

        private static string ReadReleaseName(string labelFile)
        {
            // A blank or empty first line falls back to the folder name, so ...\Rel7\Label.ID
            // yields "Rel7".
            string name = File.ReadLines(labelFile).FirstOrDefault()?.Trim();
            return string.IsNullOrEmpty(name) ? Path.GetFileName(Path.GetDirectoryName(labelFile)) : name;
        }

        public void InitData()
        {
            DGVReleases.Rows.Clear();
            string activeRelease = Release.GetInstalledReleaseName();

            // Rows are sorted by label path, and so by folder name, descending. Side installations
            // are always listed here.
            foreach (string labelFile in GetInstalledReleaseList(true).OrderByDescending(c => c))
            {
                string releaseName = ReadReleaseName(labelFile);
                // The state texts double as keys that SetButtons compares. Matching the active
                // release ignores case, and "aktiv" takes precedence over "Nebeninstallation".
                string state = string.Equals(releaseName, activeRelease, StringComparison.OrdinalIgnoreCase) ? "aktiv"
                    : Zennelia.SideInstallation.IsSideInstallation(releaseName) ? "Nebeninstallation" : string.Empty;
                DGVReleases.Rows.Add(releaseName, Path.GetDirectoryName(labelFile), state);
            }

            // No row starts selected, so both buttons start disabled.
            DGVReleases.ClearSelection();
            SetButtons();
        }

        public string GetTitle()
        {
            return "Installationen";
        }

        private DataGridViewRow SelectedRelease()
        {
            return DGVReleases.SelectedRows.Cast<DataGridViewRow>().FirstOrDefault();
        }

        private void SetButtons()
        {
            DataGridViewRow row = SelectedRelease();
            // Activation is offered only for rows with an empty state, so neither the active
            // release nor a side installation can be activated.
            bool selectable = row != null && string.IsNullOrEmpty(row.Cells[ColState].Value as string);
            cmdActivate.Enabled = selectable;
            // Uninstall is offered for every row except the active one, side installations
            // included.
            cmdUninstall.Enabled = row != null && (string)row.Cells[ColState].Value != "aktiv";
        }

        private void DGVReleases_SelectionChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        /// <summary>
        /// Unregisters the active release and registers the chosen one, with their side
        /// installations, as the start window does for the newest release.
        /// </summary>
        private void cmdActivate_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = SelectedRelease();
            if (row == null)
            {
                return;
            }

            string releaseName = (string)row.Cells[ColRelease].Value;
            // Read before the prompt; it only decides whether the active release's side
            // installations must be unregistered.
            string activeRelease = Release.GetInstalledReleaseName();
            if (MessageBox.Show(this, "Release " + releaseName + " aktivieren?", GetTitle(), MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            List<InstallAction> actionList = new List<InstallAction>();
            string releaseNameSi = "";
            string releasePathSi = "";

            bool isSiNew = Zennelia.SideInstallation.GetSideInstallationsForReleaseName(releaseName, out var siSideNew);
            // The short-circuit skips the lookup when no release is active.
            bool isSiActive = !string.IsNullOrEmpty(activeRelease) && Zennelia.SideInstallation.GetSideInstallationsForReleaseName(activeRelease, out var siSideActive) && siSideActive.Any();

            // Only the first side installation of the chosen release goes to the monitor. Its
            // unregister and register steps come before those of the main release.
            if (isSiNew && siSideNew.Any())
            {
                releaseNameSi = siSideNew.First();
                releasePathSi = Path.Combine(Directories.GetInstallationPath(), releaseNameSi);

                actionList.Add(Release.GetInstallAction(ActionType.UnregisterActiveReleaseSideInstallation));
                actionList.Add(Release.GetInstallAction(ActionType.RegisterReleaseSideInstallation));
            }
            else if (isSiActive)
            {
                actionList.Add(Release.GetInstallAction(ActionType.UnregisterActiveReleaseSideInstallation));
            }

            // The main release is always switched, after any side-installation steps.
            actionList.Add(Release.GetInstallAction(ActionType.UnregisterActiveRelease));
            actionList.Add(Release.GetInstallAction(ActionType.RegisterRelease));

            using (InstallationMonitor monitor = new InstallationMonitor())
            {
                monitor.ReleaseName = releaseName;
                monitor.ReleaseFolder = (string)row.Cells[ColFolder].Value;
                monitor.ReleaseNameSideInstallation = releaseNameSi;
                monitor.ReleaseFolderSideInstallation = releasePathSi;
                monitor.Autoexec = true;
                monitor.Actionlist = actionList;

                monitor.ShowDialog(this);
            }

            // Refreshes the grid however the monitor ended.
            InitData();
        }

        /// <summary>
        /// Deletes the folder of a release that is not active. A side installation still used by
        /// another release stays.
        /// </summary>
        private void cmdUninstall_Click(object sender, EventArgs e)
        {
            DataGridViewRow row = SelectedRelease();
            if (row == null)
            {
                return;
            }

            string releaseName = (string)row.Cells[ColRelease].Value;
            string folder = (string)row.Cells[ColFolder].Value;

            // A side installation still used by another release is refused before the user is
            // asked to confirm.
            if (Zennelia.SideInstallation.IsSideInstallation(releaseName) && !Zennelia.SideInstallation.CanUninstall(releaseName))
            {
                MessageBox.Show(this, releaseName + " wird noch von einem anderen Release verwendet.", GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (MessageBox.Show(this, "Release " + releaseName + " deinstallieren?" + System.Environment.NewLine + folder, GetTitle(),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            Directories.DeleteDirectory(folder);
            Cursor = Cursors.Default;

            // Success is judged by whether the folder is gone. After a partial delete, the
            // side-installation links stay as they were.
            if (Directory.Exists(folder))
            {
                MessageBox.Show(this, "Der Ordner " + folder + " konnte nicht vollständig gelöscht werden.", GetTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Every release that lists the removed one as a side installation drops that link.
                // The matches are copied with ToList before any removal runs.
                foreach (var data in Zennelia.SideInstallation.GetAvailableSideInstallations()
                             .Where(c => c.SideInstallationReleaseNames.Contains(releaseName, StringComparer.OrdinalIgnoreCase)).ToList())
                {
                    Zennelia.SideInstallation.RemoveSideInstallation(data.ReleaseName, releaseName);
                }
            }

            InitData();
        }

        private void InitializeComponent()
        {
            DGVReleases = new ZenneliaDataGridView();
            panelButtons = new Panel();
            cmdActivate = new ZenneliaButton();
            cmdUninstall = new ZenneliaButton();
            ((System.ComponentModel.ISupportInitialize)DGVReleases).BeginInit();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // DGVReleases
            // 
            DGVReleases.AllowUserToAddRows = false;
            DGVReleases.AllowUserToDeleteRows = false;
            DGVReleases.AllowUserToResizeRows = false;
            DGVReleases.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DGVReleases.BackgroundColor = Color.White;
            DGVReleases.BorderStyle = BorderStyle.None;
            DGVReleases.Columns.Add(ColRelease, "Release");
            DGVReleases.Columns.Add(ColFolder, "Ordner");
            DGVReleases.Columns.Add(ColState, "Status");
            DGVReleases.Dock = DockStyle.Fill;
            DGVReleases.MultiSelect = false;
            DGVReleases.Name = "DGVReleases";
            DGVReleases.ReadOnly = true;
            DGVReleases.RowHeadersVisible = false;
            DGVReleases.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DGVReleases.SelectionChanged += DGVReleases_SelectionChanged;
            ZenneliaDataGridView.DisableOrderingRows(DGVReleases);
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(cmdActivate);
            panelButtons.Controls.Add(cmdUninstall);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 44;
            panelButtons.Name = "panelButtons";
            // 
            // cmdActivate
            // 
            cmdActivate.Location = new Point(8, 8);
            cmdActivate.Size = new Size(140, 28);
            cmdActivate.Name = "cmdActivate";
            cmdActivate.Text = "Aktivieren";
            cmdActivate.Click += cmdActivate_Click;
            // 
            // cmdUninstall
            // 
            cmdUninstall.Location = new Point(154, 8);
            cmdUninstall.Size = new Size(140, 28);
            cmdUninstall.Name = "cmdUninstall";
            cmdUninstall.Text = "Deinstallieren";
            cmdUninstall.Click += cmdUninstall_Click;
            // 
            // InstallationsView
            // 
            BackColor = Color.White;
            Controls.Add(DGVReleases);
            Controls.Add(panelButtons);
            Name = "InstallationsView";
            Size = new Size(600, 400);
            ((System.ComponentModel.ISupportInitialize)DGVReleases).EndInit();
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
