/*
 * Shows either a prompt to continue or the result of a bug report send, and acts on two check
 * boxes when OK is pressed. The callback box opens the ticket report and the update box starts an
 * update. On load, when Environment.IsSSV is true, the current release is fetched on a background
 * task. If it passes the checks, the hidden update panel is filled and shown through Invoke.
 */
using System;
using System.Windows.Forms;
using Zennelia.Webservice.Controller;
using Zennelia.Webservice.Controller.Helper;
using System.Threading.Tasks;
using Zennelia.Common;

namespace Zennelia.Webservice.Client
{
    public partial class BugReportConfirmationDialog : Form
    {
        /// <summary>
        /// Shown when OK is pressed while the callback box is checked.
        /// </summary>
        private readonly TicketReport _ticketReport;

        public BugReportConfirmationDialog(TicketReport ticketReport)
        {
            InitializeComponent();
            this._ticketReport = ticketReport;

            txtText.Text = Properties.Resources.Continue;
        }

        public BugReportConfirmationDialog(BugReportSentResult result, TicketReport ticketReport)
        {
            InitializeComponent();
            this._ticketReport = ticketReport;
            if (result == BugReportSentResult.Successful)
            {
                txtText.Text = Properties.Resources.HasBeenSent + System.Environment.NewLine + Properties.Resources.ThankYou;
            }
            else
            {
                txtText.Text = Properties.Resources.SendingFailed + System.Environment.NewLine +
                                   Properties.Resources.PleaseContactZennelia + System.Environment.NewLine + "(" + result + ")";
                // A failed send preselects the callback, so OK opens the ticket report unless the
                // user unchecks it.
                cBoxCallback.Checked = true;
            }
        }

        /// <summary>
        /// prüft ob über den Webservice die aktuellste Version im Kundencenter übermittelt wird
        /// </summary>
        private void CheckUpdateAvailable()
        {
            if (!Environment.IsSSV) return;
            // Both GetCurrentRelease and its continuation run off the UI thread, so the controls
            // are changed only through Invoke.
            Task.Factory.StartNew(() => new Controller.Common().GetCurrentRelease())
                .ContinueWith(x =>
                {
                    string available = x.Result;
                    string installed = CustomerData.GetReleaseVersion();

                    // The panel stays hidden if no release is known or it equals the installed
                    // one. It also stays hidden if the installed release lacks the "R-" prefix, or
                    // if Registry.IsZenneliaInternal() is true.
                    if (string.IsNullOrEmpty(available)
                        || available == installed
                        || (installed.StartsWith("R-") == false)
                        || Registry.IsZenneliaInternal()) return;

                    this.Invoke((Action) (() =>
                    {
                        // Enlarges the form and panel to make room for the release labels.
                        this.Height = 260;
                        updatePanel.Height = 80;
                        _lblInstalledRelease.Text = installed;
                        _lblAvailableRelease.Text = available;
                        updatePanel.Visible = true;
                    }));
                });
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The dialog is closed before the ticket report starts, because
            // TicketReport.ShowDialog blocks until its process exits.
            Hide();
            Close();
            DialogResult = DialogResult.OK;

            // The callback takes precedence, so an update starts only when the callback box is
            // unchecked.
            if (cBoxCallback.Checked)
            {
                _ticketReport.ShowDialog();
                return;
            }

            if (cBUpdate.Checked)
            {
                Controller.Common.Update();
            }
        }

        private void BugReportConfirmationDialog_Load(object sender, EventArgs e)
        {
            CheckUpdateAvailable();
        }

        /// <summary>
        /// This handler and the one below keep at most one of the two boxes checked.
        /// </summary>
        private void cBUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (cBUpdate.Checked)
            {
                cBoxCallback.Checked = false;
            }
        }

        private void cBoxCallback_CheckedChanged(object sender, EventArgs e)
        {
            if (cBoxCallback.Checked)
            {
                cBUpdate.Checked = false;
            }
        }
    }
}
