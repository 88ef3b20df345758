using System.Windows.Forms;

namespace SelroVo.Controls.DataGridView
{
    /// <summary>
    /// Grid used by the views and dialogs.
    /// </summary>
    public class ZenneliaDataGridView : System.Windows.Forms.DataGridView
    {
        /// <summary>
        /// Holds only the rows the code adds, with no new-row line: SettingsView takes the row it
        /// has just added as the last row.
        /// </summary>
        public ZenneliaDataGridView()
        {
            AllowUserToAddRows = false;
        }

        /// <summary>
        /// Turns off sorting by column header for every column of the grid.
        /// </summary>
        public static void DisableOrderingRows(System.Windows.Forms.DataGridView dgv)
        {
            foreach (DataGridViewColumn column in dgv.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }
    }
}
