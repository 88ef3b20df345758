using System;
using System.Windows.Forms;

namespace SelroVo.Controls.DataGridView
{
    /// <summary>
    /// Text cell with a "∙∙∙" button control. The owning grid places the control over the cell
    /// while painting; the cell adds it to the grid's controls when it joins the grid.
    /// </summary>
    internal class DataGridViewTextButtonCell : DataGridViewTextBoxCell
    {
        public DataGridViewTextButtonCell()
            : this(string.Empty)
        {
        }

        public DataGridViewTextButtonCell(string value)
        {
            EditingControl = new TextButton(value) { Visible = false };
            Value = value;
        }

        public event EventHandler<TextButton.TextButtonEventArgs> ButtonClickHandler;

        public TextButton EditingControl { get; }

        /// <summary>
        /// Binds the button to the row, so a click reports this row index.
        /// </summary>
        public void SetClickListener(int rowIndex)
        {
            EditingControl.SetRowIndex(rowIndex);
            EditingControl.ButtonClick -= OnButtonClick;
            EditingControl.ButtonClick += OnButtonClick;
        }

        private void OnButtonClick(object sender, TextButton.TextButtonEventArgs e)
        {
            ButtonClickHandler?.Invoke(this, e);
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (DataGridView != null && !DataGridView.Controls.Contains(EditingControl))
            {
                DataGridView.Controls.Add(EditingControl);
            }
        }
    }
}
