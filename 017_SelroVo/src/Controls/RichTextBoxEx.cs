using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelroVo.Controls
{
    /// <summary>
    /// RichTextBox with coloured text and inline links. A link is kept as a text range; clicking
    /// it raises LinkClicked with "text#hyperlink" as LinkText.
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        private readonly List<Link> _links = new List<Link>();

        /// <summary>
        /// False keeps the text from being selected.
        /// </summary>
        public bool Selectable { get; set; } = true;

        public void AppendText(string text, Color color, Font font)
        {
            // The caret goes to the end with an empty selection, so the colour and font set next
            // apply only to the appended text.
            Select(TextLength, 0);
            SelectionColor = color;
            SelectionFont = font;
            AppendText(text);
            // Later text appended without a colour is drawn in the control's ForeColor, not in the
            // last colour used.
            SelectionColor = ForeColor;
        }

        public void InsertLink(string text, string hyperlink, Font font)
        {
            // Start is read before the text is appended, so it is the offset of the first link
            // character. With "ab" already shown, the link "go" gets Start 2 and Length 2,
            // covering indexes 2 and 3.
            Link link = new Link
            {
                Start = TextLength,
                Length = text.Length,
                Font = new Font(font, font.Style | FontStyle.Underline),
                LinkText = text + "#" + hyperlink
            };
            AppendText(text, Color.Blue, link.Font);
            _links.Add(link);
        }

        public void ForceRefresh()
        {
            Invalidate();
            Update();
        }

        /// <summary>
        /// The LinkText of the link drawn at the given point, or null. GetCharIndexFromPosition
        /// also answers for points beside or below the text, so the point must lie on the link's
        /// characters.
        /// </summary>
        private string GetLinkAt(Point location)
        {
            if (TextLength == 0)
            {
                return null;
            }

            int index = GetCharIndexFromPosition(location);
            foreach (Link link in _links)
            {
                // The range is half-open: Start + Length is already past the link.
                if (index < link.Start || index >= link.Start + link.Length)
                {
                    continue;
                }

                Point charPosition = GetPositionFromCharIndex(index);
                // The width of this one character in the link font bounds the hit, which rejects
                // points past the line end that GetCharIndexFromPosition maps onto the last
                // character.
                Size charSize = TextRenderer.MeasureText(Text.Substring(index, 1), link.Font);
                if (location.Y >= charPosition.Y && location.Y <= charPosition.Y + link.Font.Height
                    && location.X >= charPosition.X && location.X <= charPosition.X + charSize.Width)
                {
                    return link.LinkText;
                }
            }

            return null;
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            if (TextLength == 0)
            {
                // Link ranges are dropped only when all text is gone; other edits keep the ranges
                // as they were.
                _links.Clear();
            }

            base.OnTextChanged(e);
        }

        protected override void OnSelectionChanged(System.EventArgs e)
        {
            if (!Selectable && SelectionLength > 0)
            {
                // Collapsing each selection as it is made keeps the text from being selected at
                // all.
                SelectionLength = 0;
            }

            base.OnSelectionChanged(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Cursor = GetLinkAt(e.Location) != null ? Cursors.Hand : (Selectable ? Cursors.IBeam : Cursors.Default);
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // MouseClick handlers run before LinkClicked is raised.
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            string link = GetLinkAt(e.Location);
            if (link != null)
            {
                OnLinkClicked(new LinkClickedEventArgs(link));
            }
        }

        private class Link
        {
            public int Start;
            public int Length;
            public Font Font;
            public string LinkText;
        }
    }
}
