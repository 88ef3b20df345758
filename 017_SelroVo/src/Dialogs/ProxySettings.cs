/*
 * Lets the user edit the download proxy address, port and optional login, which are kept as values
 * under one settings key in the local machine registry. Loading fills the fields from those
 * values, OK checks the input and writes it back, and Clear deletes the entries and empties the
 * text boxes. The login check box enables or disables the three login fields. Cancel and the
 * Escape key close the form without writing anything.
 */
using System;
using System.Windows.Forms;
using SelroVo.Helper;
using SelroVo.Properties;
using Microsoft.Win32;
using SelroVo.Registry;
using static SelroVo.Registry.Functions;

namespace SelroVo.Dialogs
{
    public partial class ProxySettings : Form
    {
        public ProxySettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each check shows a message and returns before any registry write, so invalid input
        /// leaves the stored settings untouched.
        /// </summary>
        void CmdOK_Click(object sender, EventArgs e)
        {
            //Settings updaten
            if (txProxyIP.TextLength == 0)
            {
                MessageBox.Show(Resources.IpAdressMissing);
                return;
            }

            string sProxy = txProxyIP.Text;

            if (txProxyPort.TextLength == 0)
            {
                MessageBox.Show(Resources.PortMissing);
                return;
            }

            sProxy += ":" + txProxyPort.Text;

            // Bei aktiviertem Login am Proxy-Server die Werte in der Registry setzen...
            if (chkLoginProxy.Checked)
            {
                if (String.IsNullOrEmpty(txProxyUserName.Text))
                {
                    MessageBox.Show(Resources.UserNameMissing);
                    return;
                }

                if (String.IsNullOrEmpty(txProxyPassword.Text))
                {
                    MessageBox.Show(Resources.PasswordMissing);
                    return;
                }

                // The password must match its repetition exactly, because the comparison is
                // case-sensitive.
                if (txProxyPassword.Text != txPWRepeat.Text)
                {
                    MessageBox.Show(Resources.PasswordConfirmation);
                    return;
                }

                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyUsername", Microsoft.Win32.RegistryHive.LocalMachine, txProxyUserName.Text);
                // The flag value 1 goes with the encrypted password written below, and the logout
                // branch sets it to 0.
                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyPWCoded", Microsoft.Win32.RegistryHive.LocalMachine, 1);

                var encrypter = new Zennelia.Security.Encrypter();
                string Encoded = encrypter.Encrypt(txProxyPassword.Text);

                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyPassword", Microsoft.Win32.RegistryHive.LocalMachine, Encoded);
            }
            else
            {
                // Without login, the flag is reset and the user name and password are overwritten
                // with empty strings rather than deleted.
                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyPWCoded", Microsoft.Win32.RegistryHive.LocalMachine, 0);
                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyUsername", Microsoft.Win32.RegistryHive.LocalMachine, string.Empty);
                SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyPassword", Microsoft.Win32.RegistryHive.LocalMachine, string.Empty);
            }

            // The address is stored only once the login fields passed their checks.
            SetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxy", Microsoft.Win32.RegistryHive.LocalMachine, sProxy);

            Close();
        }

        void CmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the proxy address, user name and password entries are deleted.
        /// </summary>
        void CmdClear_Click(object sender, EventArgs e)
        {
            //alle Proxy-Einträge löschen! 
            DeleteEntryLM(@"Software\Valsatec + Beldevan GmbH\Globals\Settings", "DownloadProxy");
            DeleteEntryLM(@"Software\Valsatec + Beldevan GmbH\Globals\Settings", "DownloadProxyUsername");
            DeleteEntryLM(@"Software\Valsatec + Beldevan GmbH\Globals\Settings", "DownloadProxyPassword");

            //und alles leeren
            foreach (Control control in Controls)
            {
                // Only text boxes placed directly on the form are reached, and the exact type
                // comparison skips subclasses of TextBox.
                if (control.GetType() == typeof(TextBox))
                {
                    ((TextBox)control).Text = string.Empty;
                }
            }
        }

        private void ProxySettings_Load(object sender, EventArgs e)
        {
            // Lets the form see key presses before its controls do, so the KeyDown handler can
            // react to Escape.
            KeyPreview = true;

            string proxyPath = Functions.GetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxy", Microsoft.Win32.RegistryHive.LocalMachine);
            string userName = Functions.GetRegValue("Software\\Valsatec + Beldevan GmbH\\Globals\\Settings", "DownloadProxyUsername", Microsoft.Win32.RegistryHive.LocalMachine);
            // The password is read through the Proxy helper instead of being read raw like the
            // other two values.
            string pwd = Proxy.GetPassword();

            // A stored non-empty user name alone decides whether the login section starts checked
            // and filled.
            if (!String.IsNullOrEmpty(userName))
            {
                chkLoginProxy.Checked = true;
                txProxyPassword.Text = pwd;
                txPWRepeat.Text = pwd;
                txProxyUserName.Text = userName;
            }
            else
            {
                // The fields are disabled directly, because the change handler runs only when
                // Checked actually changes.
                txProxyPassword.Enabled = false;
                txProxyUserName.Enabled = false;
                txPWRepeat.Enabled = false;
                chkLoginProxy.Checked = false;
            }

            if (String.IsNullOrEmpty(proxyPath)) { return; }

            var proxyPathParts = proxyPath.Split(Convert.ToChar(":"));

            if (proxyPathParts.Length > 0)
            {
                txProxyIP.Text = proxyPathParts[0];
            }

            if (proxyPathParts.Length > 1)
            {
                txProxyPort.Text = proxyPathParts[1];
            }
        }

        private void chkLoginProxy_CheckedChanged(object sender, EventArgs e)
        {
            // All three login fields follow the check box, both on user clicks and when loading
            // sets it.
            txProxyPassword.Enabled = chkLoginProxy.Checked;
            txProxyUserName.Enabled = chkLoginProxy.Checked;
            txPWRepeat.Enabled = chkLoginProxy.Checked;
        }

        private void ProxySettings_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the form just like Cancel, so nothing is saved.
            if (e.KeyCode != Keys.Escape) { return; }

            Close();
        }
    }
}
