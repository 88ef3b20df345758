using System;
using System.Collections;
using System.Windows.Forms;

namespace SelroVo.Helper
{
    /// <summary>
    /// Column settings by column name; an unknown column is ignored.
    /// </summary>
    public static class GridFunctions
    {
        public static DataGridViewColumn GetColumn(DataGridView grid, string columnName)
        {
            // Unknown names give null; the setters below then do nothing.
            return grid.Columns.Contains(columnName) ? grid.Columns[columnName] : null;
        }

        public static void SetColumnHeader(DataGridView grid, string columnName, string headerText)
        {
            DataGridViewColumn column = GetColumn(grid, columnName);
            if (column != null)
            {
                column.HeaderText = headerText;
            }
        }

        public static void SetColumnVisible(DataGridView grid, string columnName, bool visible)
        {
            DataGridViewColumn column = GetColumn(grid, columnName);
            if (column != null)
            {
                column.Visible = visible;
            }
        }

        public static void SetColumnAutosize(DataGridView grid, string columnName, DataGridViewAutoSizeColumnMode mode)
        {
            DataGridViewColumn column = GetColumn(grid, columnName);
            if (column != null)
            {
                column.AutoSizeMode = mode;
            }
        }

        public static void SetColumnSortmode(DataGridView grid, string columnName, DataGridViewColumnSortMode mode)
        {
            DataGridViewColumn column = GetColumn(grid, columnName);
            if (column != null)
            {
                column.SortMode = mode;
            }
        }

        /// <summary>
        /// Sorts grid rows by the text of one column, ignoring case.
        /// </summary>
        public class MyRowComparer : IComparer
        {
            private readonly int _sortOrderModifier;
            private readonly int _column;

            public MyRowComparer(SortOrder sortOrder, int column)
            {
                // Anything other than Descending sorts ascending, including None.
                _sortOrderModifier = sortOrder == SortOrder.Descending ? -1 : 1;
                _column = column;
            }

            public int Compare(object x, object y)
            {
                DataGridViewRow row1 = (DataGridViewRow)x;
                DataGridViewRow row2 = (DataGridViewRow)y;
                // Null cell values become "" and sort first in ascending order.
                string text1 = Convert.ToString(row1.Cells[_column].Value);
                string text2 = Convert.ToString(row2.Cells[_column].Value);
                // Uses the current culture, so the order follows the user's language, not code
                // points.
                return _sortOrderModifier * string.Compare(text1, text2, StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }
}
