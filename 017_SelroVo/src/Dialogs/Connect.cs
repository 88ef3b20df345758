using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Told before installing a release that licenses through the Connect user account. Yes
    /// continues the installation.
    /// </summary>
    public class Connect : Form
    {
        #region Constructor

        public Connect()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void _linkConnect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A failing link handler is ignored so that the user can still answer the dialog.
            try
            {
                Process.Start("https://connect.example/");
            }
            catch (Exception)
            {
                // no browser available
            }
        }

        /// <summary>
        /// Only this button yields Yes, and Enter triggers it through AcceptButton. Closing with
        /// the title bar gives Cancel rather than No, so callers should test for Yes.
        /// </summary>
        private void CmdYes_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void CmdNo_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            _linkConnect = new LinkLabel();
            CmdYes = new ZenneliaButton();
            CmdNo = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(456, 64);
            lbInfo.Name = "lbInfo";
            lbInfo.Text = "Ab diesem Release werden die Lizenzen über Ihr Connect-Benutzerkonto vergeben. " +
                          "Nach der Installation melden Sie sich mit diesem Konto an." + System.Environment.NewLine +
                          "Installation fortsetzen?";
            // 
            // _linkConnect
            // 
            _linkConnect.AutoSize = true;
            _linkConnect.Location = new Point(12, 82);
            _linkConnect.Name = "_linkConnect";
            _linkConnect.Text = "Connect-Benutzerkonto";
            _linkConnect.LinkClicked += _linkConnect_LinkClicked;
            // 
            // CmdYes
            // 
            CmdYes.Location = new Point(262, 110);
            CmdYes.Size = new Size(100, 28);
            CmdYes.Name = "CmdYes";
            CmdYes.Text = "Ja";
            CmdYes.Click += CmdYes_Click;
            // 
            // CmdNo
            // 
            CmdNo.Location = new Point(368, 110);
            CmdNo.Size = new Size(100, 28);
            CmdNo.Name = "CmdNo";
            CmdNo.Text = "Nein";
            CmdNo.Click += CmdNo_Click;
            // 
            // Connect
            // 
            AcceptButton = CmdYes;
            CancelButton = CmdNo;
            BackColor = Color.White;
            ClientSize = new Size(480, 150);
            Controls.Add(lbInfo);
            Controls.Add(_linkConnect);
            Controls.Add(CmdYes);
            Controls.Add(CmdNo);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Connect";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Connect";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private LinkLabel _linkConnect;
        private ZenneliaButton CmdYes;
        private ZenneliaButton CmdNo;
    }
}
