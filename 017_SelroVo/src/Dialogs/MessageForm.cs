using System;
using System.Drawing;
using System.Windows.Forms;

using SelroVo.Controls;

namespace SelroVo.Dialogs
{
    /// <summary>
    /// Shows a message that closes itself after the given time.
    /// </summary>
    public class MessageForm : Form
    {
        #region Member

        private readonly Timer _closeTimer = new Timer();

        #endregion

        #region Constructor

        public MessageForm(string message, string title, int milliseconds)
        {
            InitializeComponent();
            Text = title;
            lbMessage.Text = message;

            // Timer.Interval must be at least 1. Zero or negative times become 1 ms, which closes
            // the form almost at once.
            _closeTimer.Interval = Math.Max(1, milliseconds);
            _closeTimer.Tick += (sender, args) =>
            {
                // The timer is stopped first so that a later tick cannot call Close again.
                _closeTimer.Stop();
                Close();
            };
        }

        #endregion

        #region events

        /// <summary>
        /// The countdown starts only once the form is visible, so time spent before display does
        /// not shorten it.
        /// </summary>
        private void MessageForm_Shown(object sender, EventArgs e)
        {
            _closeTimer.Start();
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region UI-Functions

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _closeTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lbMessage = new Label();
            CmdOK = new ZenneliaButton();
            SuspendLayout();
            // 
            // lbMessage
            // 
            lbMessage.Location = new Point(12, 12);
            lbMessage.Size = new Size(396, 80);
            lbMessage.Name = "lbMessage";
            lbMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CmdOK
            // 
            CmdOK.Location = new Point(308, 100);
            CmdOK.Size = new Size(100, 28);
            CmdOK.Name = "CmdOK";
            CmdOK.Text = "OK";
            CmdOK.Click += CmdOK_Click;
            // 
            // MessageForm
            // 
            AcceptButton = CmdOK;
            BackColor = Color.White;
            ClientSize = new Size(420, 140);
            Controls.Add(lbMessage);
            Controls.Add(CmdOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MessageForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Shown += MessageForm_Shown;
            ResumeLayout(false);
        }

        #endregion

        private Label lbMessage;
        private ZenneliaButton CmdOK;
    }
}
