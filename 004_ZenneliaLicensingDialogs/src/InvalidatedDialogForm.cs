using System;
using System.Drawing;
using System.Windows.Forms;
using Zennelia.Licensing.Dialogs.Properties;

namespace Zennelia.Licensing.Dialogs
{
    /// <summary>
    /// Shown while the licence dongle is removed. It closes with OK only when the licence is
    /// revalidated; quitting (after confirmation) returns Cancel.
    /// </summary>
    public class InvalidatedDialogForm : Form
    {
        private readonly Label _lblMessage;
        /// <summary>
        /// Set only by a valid re-check; it lets OnFormClosing close the dialog without asking for
        /// confirmation.
        /// </summary>
        private bool _revalidated;

        public InvalidatedDialogForm(string message)
        {
            Text = Resources.LicenceCheckFailed;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);

            _lblMessage = new Label { Text = message, Location = new Point(12, 12), Size = new Size(396, 88) };
            var btnQuit = new ZenneliaButton { Text = Resources.Cancel, Location = new Point(308, 110), Size = new Size(100, 28) };
            // Close raises FormClosing, so quitting with this button still asks for confirmation
            // first.
            btnQuit.Click += (sender, args) => Close();
            Controls.Add(_lblMessage);
            Controls.Add(btnQuit);
            FormClosing += OnFormClosing;
        }

        /// <summary>
        /// Result of the re-check after a dongle was inserted; may be called from a worker thread.
        /// </summary>
        public void LicenceVerifierOnLicenceReValidated(bool valid, string message)
        {
            // The label and DialogResult must be changed on the UI thread. Invoke blocks the
            // worker until the call has run.
            if (InvokeRequired)
            {
                Invoke(new Action(() => LicenceVerifierOnLicenceReValidated(valid, message)));
                return;
            }
            if (!valid)
            {
                _lblMessage.Text = message;
                return;
            }
            _lblMessage.Text = Resources.DongleInserted;
            // Must be true before the form closes, or FormClosing would ask the user whether to
            // quit.
            _revalidated = true;
            DialogResult = DialogResult.OK;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (_revalidated)
            {
                return;
            }
            if (MessageBox.Show(this, Resources.QuitDongleConfirmation, Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                // Keeps the dialog open, so the user stays here until the dongle is back or
                // quitting is confirmed.
                e.Cancel = true;
                return;
            }
            // Quitting was confirmed. Cancel tells the caller that the licence was not restored.
            DialogResult = DialogResult.Cancel;
        }
    }
}
