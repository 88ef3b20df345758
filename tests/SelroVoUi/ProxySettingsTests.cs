/*
 * Checks the proxy dialog's OK handler against the proxy values under the settings key in HKLM.
 * Those values are wrapped in a RegistrySnapshot, and every message box is answered OK by
 * Ui.Answer. The handler is called through Ui.Call after the fields are set.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Dialogs;
using SelroVo.Registry;
using Xunit;
using Zennelia.Tests.SelroVoBase;
using Zennelia.Tests.SelroVoViews;

namespace Zennelia.Tests.SelroVoUi
{
    public class ProxySettingsTests
    {
        // The proxy address is saved with a complete login; a login check that fails keeps the old address.
        [Fact]
        public void AddressIsSavedOnlyOnceTheLoginPassesItsChecks()
        {
            using (new RegistrySnapshot(RegistryHive.LocalMachine, Constants.KeyZenneliaSettings, "DownloadProxy", "DownloadProxyUsername", "DownloadProxyPassword", "DownloadProxyPWCoded"))
            using (var dialog = new ProxySettings())
            using (Ui.Answer(box => box.DialogResult = DialogResult.OK))
            {
                Functions.SetRegValue(Constants.KeyZenneliaSettings, "DownloadProxy", RegistryHive.LocalMachine, "old.proxy:3128");
                dialog.Show();
                Ui.Field<TextBox>(dialog, "txProxyIP").Text = "new.proxy";
                Ui.Field<TextBox>(dialog, "txProxyPort").Text = "8080";
                Ui.Field<CheckBox>(dialog, "chkLoginProxy").Checked = true;
                Ui.Field<TextBox>(dialog, "txProxyUserName").Text = "user";
                // The login box is checked but the password is empty, so the first OK must leave
                // the old address.
                Ui.Field<TextBox>(dialog, "txProxyPassword").Text = "";
                Ui.Call(dialog, "CmdOK_Click");
                Assert.Equal("old.proxy:3128", Proxy());

                // With password and repeat equal, the second OK saves host and port joined as
                // new.proxy:8080, plus the user name.
                Ui.Field<TextBox>(dialog, "txProxyPassword").Text = "secret";
                Ui.Field<TextBox>(dialog, "txPWRepeat").Text = "secret";
                Ui.Call(dialog, "CmdOK_Click");
                Assert.Equal("new.proxy:8080", Proxy());
                Assert.Equal("user", Functions.GetRegValue(Constants.KeyZenneliaSettings, "DownloadProxyUsername", RegistryHive.LocalMachine));
            }
        }

        private static string Proxy() => Functions.GetRegValue(Constants.KeyZenneliaSettings, "DownloadProxy", RegistryHive.LocalMachine);
    }
}
