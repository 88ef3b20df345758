using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Collects the customer's details for a licence request and hands them to the mail program.
    /// </summary>
    public class RequestLicenceCustomerInfo : Form
    {
        #region Member

        private const string SalesAddress = "vertrieb@vendor.example";

        /// <summary>
        /// The order is bound to the indices used in CmdSend_Click: 0 (Firma) and 3 (E-Mail) are
        /// required. The captions also label the lines of the mail body.
        /// </summary>
        private readonly string[] _captions = { "Firma", "Name", "Kundennummer", "E-Mail", "Telefon" };
        private TextBox[] _fields;

        #endregion

        #region Constructor

        public RequestLicenceCustomerInfo()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void CmdSend_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_fields[0].Text) || string.IsNullOrWhiteSpace(_fields[3].Text))
            {
                MessageBox.Show(this, "Bitte geben Sie mindestens Firma und E-Mail an.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            StringBuilder body = new StringBuilder();
            body.AppendLine("Zennelia-ID: " + LicenseFunctions.GetZenneliaID());
            for (int i = 0; i < _captions.Length; i++)
            {
                body.AppendLine(_captions[i] + ": " + _fields[i].Text);
            }

            try
            {
                // Subject and body are percent-encoded so that line breaks and characters such as
                // & or ? in the input cannot break the mailto link.
                Process.Start("mailto:" + SalesAddress + "?subject=" + Uri.EscapeDataString("Lizenzanfrage") +
                              "&body=" + Uri.EscapeDataString(body.ToString()));
            }
            catch (Exception)
            {
                // When no mail program takes the link, the details go to the clipboard. The dialog
                // closes with OK in both cases.
                Clipboard.SetText(body.ToString());
                MessageBox.Show(this, "Kein E-Mail-Programm gefunden. Die Angaben wurden in die Zwischenablage kopiert; senden Sie sie bitte an " + SalesAddress + ".",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            CmdSend = new ZenneliaButton();
            CmdCancel = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(396, 32);
            lbInfo.Name = "lbInfo";
            lbInfo.Text = "Ihre Angaben für die Lizenzanfrage:";
            Controls.Add(lbInfo);

            _fields = new TextBox[_captions.Length];
            for (int i = 0; i < _captions.Length; i++)
            {
                Label caption = new Label
                {
                    Location = new Point(12, 53 + i * 28),
                    Size = new Size(110, 20),
                    Text = _captions[i]
                };
                _fields[i] = new TextBox
                {
                    Location = new Point(128, 50 + i * 28),
                    Size = new Size(280, 20),
                    Name = "tx" + i
                };
                Controls.Add(caption);
                Controls.Add(_fields[i]);
            }
            // 
            // CmdSend
            // 
            CmdSend.Location = new Point(202, 196);
            CmdSend.Size = new Size(100, 28);
            CmdSend.Name = "CmdSend";
            CmdSend.Text = "Senden";
            CmdSend.Click += CmdSend_Click;
            // 
            // CmdCancel
            // 
            CmdCancel.Location = new Point(308, 196);
            CmdCancel.Size = new Size(100, 28);
            CmdCancel.Name = "CmdCancel";
            CmdCancel.Text = "Abbrechen";
            CmdCancel.Click += CmdCancel_Click;
            // 
            // RequestLicenceCustomerInfo
            // 
            CancelButton = CmdCancel;
            BackColor = Color.White;
            ClientSize = new Size(420, 236);
            Controls.Add(CmdSend);
            Controls.Add(CmdCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RequestLicenceCustomerInfo";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Lizenz anfordern";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private ZenneliaButton CmdSend;
        private ZenneliaButton CmdCancel;
    }
}
