using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

using SelroVo.Controls;
using SelroVo.Controls.DataGridView;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Searches a folder and its subfolders for Zennelia projects (folders with a Project.xml)
    /// and lists them; a double click opens the project folder.
    /// </summary>
    public class SearchProjects : Form
    {
        #region Constructor

        public SearchProjects()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void SearchProjects_Load(object sender, EventArgs e)
        {
            txFolder.Text = Settings.GetZenneliaUserPathCu();
        }

        private void CmdSelectFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txFolder.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void CmdSearch_Click(object sender, EventArgs e)
        {
            string folder = txFolder.Text;
            if (!Directory.Exists(folder))
            {
                MessageBox.Show(this, "Der Ordner \"" + folder + "\" existiert nicht.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            CmdSearch.Enabled = false;
            DGVProjects.Rows.Clear();
            lbResult.Text = "Suche läuft...";

            // The search runs on a pool thread, and the continuation marshals UI updates through
            // Invoke. CmdSearch stays disabled until the results are shown, so only one search
            // runs at a time.
            Task.Factory.StartNew(() => FindProjects(folder)).ContinueWith(task =>
            {
                Invoke(new Action(() =>
                {
                    foreach (KeyValuePair<string, string> project in task.Result)
                    {
                        DGVProjects.Rows.Add(project.Key, project.Value);
                    }

                    lbResult.Text = task.Result.Count + " Projekte gefunden";
                    CmdSearch.Enabled = true;
                }));
            });
        }

        private void DGVProjects_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row has index -1, so a double click on it is ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            try
            {
                // Column 1 holds the folder, and starting a folder path opens it through the
                // shell.
                Process.Start(DGVProjects.Rows[e.RowIndex].Cells[1].Value.ToString());
            }
            catch (Exception ex)
            {
                Logging.Default.Warning(ex.ToString());
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Project name (the first &lt;Name&gt; of Project.xml) and folder of every project below the
        /// folder. Folders that cannot be read are skipped.
        /// </summary>
        private static List<KeyValuePair<string, string>> FindProjects(string folder)
        {
            List<KeyValuePair<string, string>> projects = new List<KeyValuePair<string, string>>();
            // An explicit stack instead of recursion keeps deep trees off the call stack. The
            // order is depth-first, with siblings in reverse of GetDirectories order.
            Stack<string> folders = new Stack<string>();
            folders.Push(folder);

            while (folders.Count > 0)
            {
                string current = folders.Pop();
                // Errors are caught per folder, so a failure drops only that folder's subtree. A
                // Project.xml that cannot be read also skips the folder's subfolders.
                try
                {
                    string projectFile = Path.Combine(current, "Project.xml");
                    if (File.Exists(projectFile))
                    {
                        // Without a readable name, the folder name serves as the project name.
                        projects.Add(new KeyValuePair<string, string>(ReadProjectName(projectFile) ?? Path.GetFileName(current), current));
                    }

                    // Project folders are searched further too, so nested projects are listed.
                    foreach (string subFolder in Directory.GetDirectories(current))
                    {
                        folders.Push(subFolder);
                    }
                }
                catch (Exception)
                {
                    // no access to this folder
                }
            }

            return projects;
        }

        private static string ReadProjectName(string projectFile)
        {
            foreach (string line in File.ReadLines(projectFile))
            {
                // A name is found only when both tags stand on one line, and its text is taken
                // without XML decoding. For example, "  <Name>Bau</Name>" gives start 2 and end
                // 11, so Substring(8, 3) returns "Bau". An empty <Name></Name> is skipped.
                int start = line.IndexOf("<Name>", StringComparison.Ordinal);
                int end = line.IndexOf("</Name>", StringComparison.Ordinal);
                if (start >= 0 && end > start + 6)
                {
                    return line.Substring(start + 6, end - start - 6);
                }
            }

            return null;
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            txFolder = new TextBox();
            CmdSelectFolder = new ZenneliaButton();
            CmdSearch = new ZenneliaButton();
            DGVProjects = new ZenneliaDataGridView();
            lbResult = new Label();
            ((System.ComponentModel.ISupportInitialize)DGVProjects).BeginInit();
            SuspendLayout();
            // 
            // txFolder
            // 
            txFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txFolder.Location = new Point(12, 14);
            txFolder.Size = new Size(430, 20);
            txFolder.Name = "txFolder";
            // 
            // CmdSelectFolder
            // 
            CmdSelectFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CmdSelectFolder.Location = new Point(448, 12);
            CmdSelectFolder.Size = new Size(40, 24);
            CmdSelectFolder.Name = "CmdSelectFolder";
            CmdSelectFolder.Text = "∙∙∙";
            CmdSelectFolder.Click += CmdSelectFolder_Click;
            // 
            // CmdSearch
            // 
            CmdSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CmdSearch.Location = new Point(494, 10);
            CmdSearch.Size = new Size(94, 28);
            CmdSearch.Name = "CmdSearch";
            CmdSearch.Text = "Suchen";
            CmdSearch.Click += CmdSearch_Click;
            // 
            // DGVProjects
            // 
            DGVProjects.AllowUserToAddRows = false;
            DGVProjects.AllowUserToDeleteRows = false;
            DGVProjects.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            DGVProjects.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DGVProjects.BackgroundColor = Color.White;
            DGVProjects.Columns.Add("project", "Projekt");
            DGVProjects.Columns.Add("folder", "Ordner");
            DGVProjects.Location = new Point(12, 46);
            DGVProjects.Size = new Size(576, 300);
            DGVProjects.Name = "DGVProjects";
            DGVProjects.ReadOnly = true;
            DGVProjects.RowHeadersVisible = false;
            DGVProjects.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DGVProjects.CellDoubleClick += DGVProjects_CellDoubleClick;
            // 
            // lbResult
            // 
            lbResult.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbResult.Location = new Point(12, 354);
            lbResult.Size = new Size(576, 20);
            lbResult.Name = "lbResult";
            // 
            // SearchProjects
            // 
            AcceptButton = CmdSearch;
            BackColor = Color.White;
            ClientSize = new Size(600, 384);
            Controls.Add(txFolder);
            Controls.Add(CmdSelectFolder);
            Controls.Add(CmdSearch);
            Controls.Add(DGVProjects);
            Controls.Add(lbResult);
            MinimizeBox = false;
            Name = "SearchProjects";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Projekte suchen";
            Load += SearchProjects_Load;
            ((System.ComponentModel.ISupportInitialize)DGVProjects).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TextBox txFolder;
        private ZenneliaButton CmdSelectFolder;
        private ZenneliaButton CmdSearch;
        private ZenneliaDataGridView DGVProjects;
        private Label lbResult;
    }
}
