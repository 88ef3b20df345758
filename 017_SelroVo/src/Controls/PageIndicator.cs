using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// A row of dots, one per page, centred in the control; the dot of the current page is filled
    /// in the Zennelia blue.
    /// </summary>
    public class PageIndicator : UserControl
    {
        private const int DotSize = 8;
        private const int DotSpacing = 6;

        public PageIndicator()
        {
            DoubleBuffered = true;
        }

        public int PageCount { get; private set; }

        public int Position { get; private set; }

        /// <summary>
        /// Sets the number of pages. The current page is kept while it still exists, otherwise
        /// the first page becomes current.
        /// </summary>
        public void Init(int count)
        {
            PageCount = Math.Max(0, count);
            if (Position >= PageCount)
            {
                Position = 0;
            }

            Invalidate();
        }

        /// <summary>
        /// Marks the given page as current. An index outside the pages is ignored.
        /// </summary>
        public void SetIndicatorPosition(int index)
        {
            if (index < 0 || index >= PageCount)
            {
                return;
            }

            Position = index;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A single page needs no indicator.
            if (PageCount < 2)
            {
                return;
            }

            int width = PageCount * DotSize + (PageCount - 1) * DotSpacing;
            int x = (ClientSize.Width - width) / 2;
            int y = (ClientSize.Height - DotSize) / 2;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (SolidBrush active = new SolidBrush(Color.FromArgb(13, 94, 164)))
            using (SolidBrush inactive = new SolidBrush(Color.Silver))
            {
                for (int i = 0; i < PageCount; i++)
                {
                    e.Graphics.FillEllipse(i == Position ? active : inactive, x + i * (DotSize + DotSpacing), y, DotSize, DotSize);
                }
            }
        }
    }
}
