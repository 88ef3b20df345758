using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// Flat tab control: the selected tab is drawn in the Zennelia blue, the others in white.
    /// </summary>
    public class MetroTabControl : TabControl
    {
        private static readonly Color ZenneliaDarkBlue = Color.FromArgb(13, 94, 164);

        public MetroTabControl()
        {
            // OwnerDrawFixed routes every tab through OnDrawItem. Fixed gives all tabs one width,
            // whatever the caption length.
            DrawMode = TabDrawMode.OwnerDrawFixed;
            SizeMode = TabSizeMode.Fixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            bool selected = e.Index == SelectedIndex;
            using (SolidBrush back = new SolidBrush(selected ? ZenneliaDarkBlue : Color.White))
            {
                e.Graphics.FillRectangle(back, e.Bounds);
            }

            // The text colour inverts with the fill so it stays readable on the blue.
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, e.Bounds,
                selected ? Color.White : Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);

            // The base call raises DrawItem for subscribers after the custom drawing.
            base.OnDrawItem(e);
        }
    }
}
