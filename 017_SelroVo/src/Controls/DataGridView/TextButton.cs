/*
 * Provides a small control for a DataGridView row: a flat blue button showing three dots beside a
 * hidden label that only holds the Text value. SetRowIndex stores the row, and each click wraps
 * that stored index in TextButtonEventArgs and passes it to ButtonClick subscribers. Layout pins
 * the control's height and gives the button that same height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelroVo.Helper;

namespace SelroVo.Controls.DataGridView
{
    internal class TextButton : UserControl
    {
        /// <summary>
        /// Stays 0 until SetRowIndex is called, so an unset control reports row 0.
        /// </summary>
        private int _rowIndex;
        private IContainer components;
        private Label InnerLabel;
        private ZenneliaButton btnOption;

        public TextButton(string title)
        {
            InitializeComponent();
            InnerLabel.Text = title;
            InnerLabel.Visible = false;
        }

        public override string Text
        {
            get { return InnerLabel.Text; }
            set { InnerLabel.Text = value; }
        }

        private void button_Click(object sender, EventArgs e)
        {
            // With no subscriber the click does nothing.
            if (ButtonClick != null)
            {
                TextButtonEventArgs args = new TextButtonEventArgs(_rowIndex);
                ButtonClick(this, args);
                InnerLabel.Focus();
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            int optimalHeight = DpiScaling.GetScaledValue(18);
            btnOption.Height = optimalHeight;

            // The requested height is ignored; width is raised to at least 40, so a request of 30
            // gives 40 while 120 stays 120.
            base.SetBoundsCore(x, y, Math.Max(40, width), optimalHeight, specified);
        }

        // Ermöglicht das Setzen des Zeilen-Indexes in der DataGridView
        public void SetRowIndex(int index)
        {
            _rowIndex = index;
        }

        public event EventHandler<TextButtonEventArgs> ButtonClick;

        #region ProtectedMethods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region PrivateMethods

        private void InitializeComponent()
        {
            btnOption = new ZenneliaButton();
            InnerLabel = new Label();
            SuspendLayout();
            // 
            // btnOption
            // 
            btnOption.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            btnOption.BackColor = Color.FromArgb(13, 94, 164);
            btnOption.FlatStyle = FlatStyle.Flat;
            btnOption.Font = new Font("Microsoft Sans Serif", 8F);
            btnOption.ForeColor = Color.White;
            btnOption.ImeMode = ImeMode.NoControl;
            btnOption.Location = new Point(98, 0);
            btnOption.Margin = new Padding(0);
            btnOption.MaximumSize = new Size(1000, 20);
            btnOption.MinimumSize = new Size(0, 18);
            btnOption.Name = "btnOption";
            btnOption.Size = new Size(24, 20);
            btnOption.TabIndex = 1;
            btnOption.Text = "∙∙∙";
            btnOption.TextAlign = ContentAlignment.MiddleRight;
            btnOption.UseVisualStyleBackColor = true;
            btnOption.Click += button_Click;
            // 
            // InnerLabel
            // 
            InnerLabel.AutoSize = true;
            InnerLabel.ImeMode = ImeMode.NoControl;
            InnerLabel.Location = new Point(-3, 4);
            InnerLabel.Name = "InnerLabel";
            InnerLabel.Size = new Size(0, 13);
            InnerLabel.TabIndex = 2;
            InnerLabel.Visible = false;
            // 
            // TextButton
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.Transparent;
            Controls.Add(InnerLabel);
            Controls.Add(btnOption);
            Name = "TextButton";
            Size = new Size(122, 20);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region EventArgs

        public sealed class TextButtonEventArgs : EventArgs
        {
            /// <summary>
            /// Public field, set once by the constructor.
            /// </summary>
            public int RowIndex;

            public TextButtonEventArgs(int rowIndex)
            {
                RowIndex = rowIndex;
            }
        }

        #endregion
    }
}
