using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// The tile that starts the program: its caption is the control's Text. Clicks on the caption
    /// are raised as clicks of the tile.
    /// </summary>
    public class FccTile : UserControl
    {
        private readonly Label _caption;

        public FccTile()
        {
            _caption = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                Font = new Font(Font.FontFamily, 14F, FontStyle.Bold)
            };
            _caption.MouseClick += (sender, args) => OnMouseClick(args);
            Controls.Add(_caption);
            Cursor = Cursors.Hand;
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }
    }
}
