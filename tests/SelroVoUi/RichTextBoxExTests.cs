using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SelroVo.Controls;
using Xunit;

namespace Zennelia.Tests.SelroVoUi
{
    public class RichTextBoxExTests
    {
        /// <summary>
        /// This subclass reaches the protected OnMouseClick, so tests can click without real mouse
        /// input.
        /// </summary>
        private class ClickableRichTextBox : RichTextBoxEx
        {
            public void ClickAt(Point p)
            {
                OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            public void ClickOnChar(int index)
            {
                // The offset moves the click inside the character instead of onto its top-left
                // corner.
                ClickAt(GetPositionFromCharIndex(index) + new Size(2, 3));
            }
        }

        private static void WithBox(System.Action<ClickableRichTextBox, List<string>> test)
        {
            // The form is shown so the box is laid out and character positions are real.
            using (Form form = new Form { Size = new Size(400, 300) })
            {
                ClickableRichTextBox box = new ClickableRichTextBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                List<string> clicked = new List<string>();
                box.LinkClicked += (s, a) => clicked.Add(a.LinkText);
                test(box, clicked);
            }
        }

        [Fact]
        public void ClickOnTheLinkGivesTextAndTarget_ClicksBesideItDoNot()
        {
            WithBox((box, clicked) =>
            {
                Font font = new Font(FontFamily.GenericSansSerif, 9);
                box.AppendText("Title\n\nMessage\n\n", Color.Black, font);
                box.InsertLink("Details", "/deletefrilotemp", font);
                int link = box.Text.IndexOf("Details");

                // Three clicks: one inside the link, one on the title, one 100 px below the link.
                // Only the first may fire.
                box.ClickOnChar(link + 2);
                box.ClickOnChar(1);
                box.ClickAt(box.GetPositionFromCharIndex(link) + new Size(2, 100));

                // The link text arrives as the visible text and the target joined by '#'.
                Assert.Equal(new[] { "Details#/deletefrilotemp" }, clicked);
            });
        }

        [Fact]
        public void ClearedTextKeepsNoLink()
        {
            WithBox((box, clicked) =>
            {
                Font font = new Font(FontFamily.GenericSansSerif, 9);
                box.InsertLink("Details", "https://www.vendor.example", font);
                // Clear must drop the link range, so the same text appended at the same place is
                // plain text.
                box.Clear();
                box.AppendText("Details", Color.Black, font);

                box.ClickOnChar(2);

                Assert.Empty(clicked);
            });
        }
    }
}
