/*
 * Draws a progress bar by hand when visual styles are available: the themed background, an inset
 * fill scaled by Value against Maximum, then a label centered over the control. The label is
 * either the value with a percent sign or the caller's ProgressbarText, depending on DisplayStyle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zennelia.InstallSync.Helper
{
    class LabeledProgressbar : ProgressBar
    {
        public ProgressBarDisplayText DisplayStyle { get; set; }
        public string ProgressbarText { get; set; }

        public LabeledProgressbar()
        {
            // UserPaint is switched on only when the renderer is supported, and OnPaint checks
            // that style to choose between custom and default painting.
            if (ProgressBarRenderer.IsSupported)
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Mono calls OnPaint without UserPaint as well; there the default painting stays.
            if (!GetStyle(ControlStyles.UserPaint))
            {
                base.OnPaint(e);
                return;
            }

            Rectangle backgroundRectangle = ClientRectangle;
            Graphics graphics = e.Graphics;

            ProgressBarRenderer.DrawHorizontalBar(graphics, backgroundRectangle);

            // Shrinking by 3 pixels on each side keeps the chunks inside the bar's border.
            backgroundRectangle.Inflate(-3, -3);
            if (Value > 0)
            {
                // For example, Value 50, Maximum 100 and an inner width of 194 give a 97-pixel
                // fill.
                var progressBarRectangle = new Rectangle(
                    backgroundRectangle.X, 
                    backgroundRectangle.Y,
                    (int)Math.Round(((float)Value / Maximum) * backgroundRectangle.Width), 
                    backgroundRectangle.Height);

                ProgressBarRenderer.DrawHorizontalChunks(graphics, progressBarRectangle);
            }

            string text = DisplayStyle == ProgressBarDisplayText.Percentage ? Value + @"%" : ProgressbarText;
            // The font is created and disposed on every paint.
            using (Font f = new Font(FontFamily.GenericSansSerif, 9))
            {
                SizeF stringSizeF = graphics.MeasureString(text, f);
                // The text is centered on the whole control, not on the inset rectangle.
                Point stringPoint = new Point(
                    Convert.ToInt32((Width / 2.0) - (stringSizeF.Width / 2.0)),
                    Convert.ToInt32((Height / 2.0) - (stringSizeF.Height / 2.0)));
                
                graphics.DrawString(text, f, Brushes.Black, stringPoint);
            }
        }
    }
}
