using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;
using SelroVo.Helper;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Explains how to get a demo of the DC modules. Licences come only from the licence
    /// system; this dialog unlocks nothing.
    /// </summary>
    public class DCDemo : Form
    {
        #region Constructor

        public DCDemo()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void _linkContact_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The page language follows the admin UI setting, not the text of this dialog,
                // which is always German.
                Process.Start(Localization.IsGermanAdminUI() ? "https://www.vendor.example/de/" : "https://www.vendor.example/en/");
            }
            catch (Exception)
            {
                // no browser available
            }
        }

        /// <summary>
        /// No DialogResult is set, so ShowDialog returns Cancel. The dialog only informs, and its
        /// result carries nothing.
        /// </summary>
        private void CmdOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            _linkContact = new LinkLabel();
            CmdOK = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(456, 64);
            lbInfo.Name = "lbInfo";
            lbInfo.Text = "Die DC-Module (Grundbaustatik, Bodenmechanik) können als Demoversion getestet werden. " +
                          "Die Demolizenz erhalten Sie von unserem Vertrieb; sie wird danach mit Ihrer Lizenz eingespielt.";
            // 
            // _linkContact
            // 
            _linkContact.AutoSize = true;
            _linkContact.Location = new Point(12, 82);
            _linkContact.Name = "_linkContact";
            _linkContact.Text = "Kontakt zum Vertrieb";
            _linkContact.LinkClicked += _linkContact_LinkClicked;
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(368, 108);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // DCDemo
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(480, 148);
            Controls.Add(lbInfo);
            Controls.Add(_linkContact);
            Controls.Add(CmdOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DCDemo";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "DC Demo";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private LinkLabel _linkContact;
        private ZenneliaButton CmdOK;
    }
}
