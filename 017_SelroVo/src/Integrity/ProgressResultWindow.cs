using System;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Integrity
{
    /// <summary>
    /// Shows a running check until SetMessage gives its result.
    /// </summary>
    public class ProgressResultWindow : Form
    {
        #region Constructor

        public ProgressResultWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Set

        /// <summary>
        /// Ends the running state and shows the result; isError marks a failed check. May be
        /// called from any thread.
        /// </summary>
        public void SetMessage(string message, bool isError)
        {
            // Before the handle exists, the call runs on the caller's thread. Invoke blocks until
            // the UI thread has run it.
            if (IsHandleCreated && InvokeRequired)
            {
                Invoke(new Action(() => SetMessage(message, isError)));
                return;
            }

            // The marquee is stopped before the bar is hidden.
            _progressBar.Style = ProgressBarStyle.Blocks;
            _progressBar.Visible = false;
            lbMessage.Text = message;
            lbMessage.ForeColor = isError ? Color.Firebrick : Color.Black;
            // OK stays disabled from InitializeComponent until a result arrives.
            CmdOK.Enabled = true;
        }

        #endregion

        #region events

        private void CmdOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region UI-Functions

        private void InitializeComponent()
        {
            lbMessage = new Label();
            _progressBar = new ZenneliaProgressBar();
            CmdOK = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbMessage
            // 
            lbMessage.Location = new Point(12, 12);
            lbMessage.Size = new Size(456, 96);
            lbMessage.Name = "lbMessage";
            lbMessage.Text = "Die Integrität der Installation wird geprüft...";
            // 
            // _progressBar
            // 
            _progressBar.Location = new Point(12, 112);
            _progressBar.Size = new Size(456, 16);
            _progressBar.MarqueeAnimationSpeed = 30;
            _progressBar.Name = "_progressBar";
            _progressBar.Style = ProgressBarStyle.Marquee;
            // 
            // CmdOK
            // 
            CmdOK.Enabled = false;
            CmdOK.Location = new Point(368, 136);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // ProgressResultWindow
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(480, 176);
            Controls.Add(lbMessage);
            Controls.Add(_progressBar);
            Controls.Add(CmdOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressResultWindow";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Integritätsprüfung";
            ResumeLayout(false);
        }

        #endregion

        private Label lbMessage;
        private ZenneliaProgressBar _progressBar;
        private ZenneliaButton CmdOK;
    }
}
