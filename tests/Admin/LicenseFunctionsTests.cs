using System.IO;
using Microsoft.Win32;
using SelroVo;
using Xunit;

namespace Zennelia.Tests.Admin
{
    /// <summary>
    /// The system licence file is machine-wide: each test puts an existing one aside and back.
    /// </summary>
    public class LicenseFunctionsTests
    {
        private const string KeySettings = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";

        [Fact]
        public void WithoutLicenceTheWebUpdateReportsItAndTheLocalLicenceServerGivesNone()
        {
            string licence = LicenseFunctions.SystemLicenseFilename();
            string aside = licence + ".aside";
            if (File.Exists(licence)) { File.Move(licence, aside); }
            object savedServer;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeySettings))
            {
                savedServer = key.GetValue("LocalLicenceServer");
                key.SetValue("LocalLicenceServer", "127.0.0.1");
            }
            try
            {
                LicenceStatus? status = null;
                LicenseFunctions.UpdateSystemLicenseFromWeb((sender, e) => status = e.LicenseStatus);

                Assert.Equal(LicenceStatus.SystemLicenseNotFound, status);
                Assert.False(LicenseFunctions.InstallFromLocalLicenceServer());
                Assert.False(LicenseFunctions.ZenneliaSystemLicenseExists());
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeySettings))
                {
                    if (savedServer == null) { key.DeleteValue("LocalLicenceServer", false); }
                    else { key.SetValue("LocalLicenceServer", savedServer); }
                }
                if (File.Exists(aside)) { File.Delete(licence); File.Move(aside, licence); }
            }
        }

        [Fact]
        public void DemoLicenceIsWrittenWhereNoneIsAndReinstallingItChangesNothing()
        {
            string licence = LicenseFunctions.SystemLicenseFilename();
            string aside = licence + ".aside";
            if (File.Exists(licence)) { File.Move(licence, aside); }
            try
            {
                LicenseFunctions.CreateAndInstallDemoLicence();
                var demo = new Zennelia.Security.LicenseData();
                demo.ReadFromCrypted(licence);
                Assert.True(demo.IsDemo);
                Assert.Equal(13185, demo.ClientNumber);
                Assert.Empty(demo.GetLicenses());

                // installing the same licence again is reported, not done
                string copy = Path.GetTempFileName();
                File.Copy(licence, copy, true);
                Assert.Equal(LicenceStatus.SameLicenceInstalled, LicenseFunctions.UpdateAndInstallSystemLicense(copy, null));
                File.Delete(copy);
            }
            finally
            {
                File.Delete(licence);
                if (File.Exists(aside)) { File.Move(aside, licence); }
            }
        }
    }
}
