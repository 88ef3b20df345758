using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls.DataGridView;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Shows a table read-only.
    /// </summary>
    public class ShowGrid : Form
    {
        #region Member

        /// <summary>
        /// The table shown when the dialog loads.
        /// </summary>
        public DataTable dt;

        #endregion

        #region Constructor

        public ShowGrid()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        /// <summary>
        /// Reads dt only on load; assigning dt after the dialog is shown does not rebind the grid.
        /// </summary>
        private void ShowGrid_Load(object sender, EventArgs e)
        {
            DGVData.DataSource = dt;
            // Title is the row count, e.g. 12 rows give "12 Einträge"; without a table it stays
            // empty.
            Text = dt == null ? string.Empty : dt.Rows.Count + " Einträge";
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            DGVData = new ZenneliaDataGridView();
            ((System.ComponentModel.ISupportInitialize)DGVData).BeginInit();
            SuspendLayout();
            // 
            // DGVData
            // 
            DGVData.AllowUserToAddRows = false;
            DGVData.AllowUserToDeleteRows = false;
            DGVData.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DGVData.BackgroundColor = Color.White;
            DGVData.Dock = DockStyle.Fill;
            DGVData.Name = "DGVData";
            DGVData.ReadOnly = true;
            DGVData.RowHeadersVisible = false;
            // 
            // ShowGrid
            // 
            BackColor = Color.White;
            ClientSize = new Size(600, 400);
            Controls.Add(DGVData);
            MinimizeBox = false;
            Name = "ShowGrid";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += ShowGrid_Load;
            ((System.ComponentModel.ISupportInitialize)DGVData).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private ZenneliaDataGridView DGVData;
    }
}
