using System;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Shows the Zennelia ID of this computer, which the mobile app asks for at login.
    /// </summary>
    public class StaticsToGoLoginData : Form
    {
        #region Constructor

        public StaticsToGoLoginData()
        {
            InitializeComponent();
        }

        #endregion

        #region events

        private void StaticsToGoLoginData_Load(object sender, EventArgs e)
        {
            // Read again each time the dialog loads; the box is read-only so the ID can be
            // selected and copied.
            txZenneliaID.Text = LicenseFunctions.GetZenneliaID();
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbInfo = new Label();
            txZenneliaID = new TextBox();
            CmdOK = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbInfo
            // 
            lbInfo.Location = new Point(12, 12);
            lbInfo.Size = new Size(356, 32);
            lbInfo.Name = "lbInfo";
            lbInfo.Text = "Zennelia-ID dieses Computers für die Anmeldung in der mobilen App:";
            // 
            // txZenneliaID
            // 
            txZenneliaID.Location = new Point(12, 50);
            txZenneliaID.Size = new Size(356, 20);
            txZenneliaID.Name = "txZenneliaID";
            txZenneliaID.ReadOnly = true;
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(268, 84);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // StaticsToGoLoginData
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(380, 124);
            Controls.Add(lbInfo);
            Controls.Add(txZenneliaID);
            Controls.Add(CmdOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StaticsToGoLoginData";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Anmeldedaten";
            Load += StaticsToGoLoginData_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lbInfo;
        private TextBox txZenneliaID;
        private ZenneliaButton CmdOK;
    }
}
