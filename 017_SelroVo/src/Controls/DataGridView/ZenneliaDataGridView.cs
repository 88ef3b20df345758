using System.Windows.Forms;

namespace SelroVo.Controls.DataGridView
{
    /// <summary>
    /// Grid used by the views and dialogs.
    /// </summary>
    public class ZenneliaDataGridView : System.Windows.Forms.DataGridView
    {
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
