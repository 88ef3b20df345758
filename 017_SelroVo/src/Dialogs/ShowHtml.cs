using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Shows an HTML text as plain text. When asked for installation, OK means "install".
    /// </summary>
    public class ShowHtml : Form
    {
        #region Member

        /// <summary>
        /// Fixed at construction; decides on load whether OK is offered and how the close button is
        /// labelled.
        /// </summary>
        private readonly bool _askForInstallation;

        /// <summary>
        /// The HTML text shown when the dialog loads.
        /// </summary>
        public string webInfotext;

        #endregion

        #region Constructor

        public ShowHtml(bool askForInstallation)
        {
            _askForInstallation = askForInstallation;
            InitializeComponent();
        }

        #endregion

        #region events

        private void ShowHtml_Load(object sender, EventArgs e)
        {
            // Without the install question only the close button is shown, so the dialog can only
            // end with Cancel.
            CmdOK.Visible = _askForInstallation;
            CmdCancel.Text = _askForInstallation ? "Abbrechen" : "Schließen";
            txInfo.Text = ToPlainText(webInfotext);
            // Puts the caret at the start with nothing selected.
            txInfo.Select(0, 0);
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Line breaks and block ends become new lines, all other tags are dropped and entities
        /// decoded.
        /// </summary>
        private static string ToPlainText(string html)
        {
            // Null and "" both show an empty box.
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            // Source line breaks are only layout in HTML, so they become spaces before tags
            // produce the real breaks.
            string text = Regex.Replace(html, @"[\r\n]+", " ");
            // <br>, <br/>, </p>, </div>, </tr>, </li> and </h1> to </h6> end a line, in any case
            // and spacing.
            text = Regex.Replace(text, @"<\s*/?\s*br\s*/?\s*>|<\s*/\s*(p|div|tr|li|h\d)\s*>", "\r\n", RegexOptions.IgnoreCase);
            // Every remaining tag is dropped, e.g. "<b>a</b>" gives "a".
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            // Entities are decoded last, so a decoded "&lt;b&gt;" stays visible text instead of
            // being stripped as a tag. Example: "a<br>b &amp; c" gives "a\r\nb & c".
            return WebUtility.HtmlDecode(text).Trim();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            txInfo = new TextBox();
            panelButtons = new Panel();
            CmdOK = new ZenneliaButton();
            CmdCancel = new ZenneliaButton();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // txInfo
            // 
            txInfo.BackColor = Color.White;
            txInfo.BorderStyle = BorderStyle.None;
            txInfo.Dock = DockStyle.Fill;
            txInfo.Multiline = true;
            txInfo.Name = "txInfo";
            txInfo.ReadOnly = true;
            txInfo.ScrollBars = ScrollBars.Vertical;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(CmdOK);
            panelButtons.Controls.Add(CmdCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Size = new Size(480, 44);
            panelButtons.Name = "panelButtons";
            // 
            // CmdOK
            // 
            CmdOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CmdOK.Location = new Point(212, 8);
            CmdOK.Size = new Size(150, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "Installieren";
            CmdOK.Click += CmdOK_Click;
            // 
            // CmdCancel
            // 
            CmdCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CmdCancel.Location = new Point(368, 8);
            CmdCancel.Size = new Size(100, 28);
            CmdCancel.Name = "CmdCancel";
            CmdCancel.Click += CmdCancel_Click;
            // 
            // ShowHtml
            // 
            CancelButton = CmdCancel;
            BackColor = Color.White;
            ClientSize = new Size(480, 360);
            Controls.Add(txInfo);
            Controls.Add(panelButtons);
            MinimizeBox = false;
            Name = "ShowHtml";
            ShowIcon = false;
            StartPosition = FormStartPosition.Manual;
            Load += ShowHtml_Load;
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private TextBox txInfo;
        private Panel panelButtons;
        private ZenneliaButton CmdOK;
        private ZenneliaButton CmdCancel;
    }
}
