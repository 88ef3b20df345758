using System;
using System.IO;
using Microsoft.Win32;
using SelroVo;
using Xunit;

namespace Zennelia.Tests.Admin
{
    public class LicenseFunctionsTests
    {
        [Fact]
        public void WithoutLicenceTheWebUpdateReportsItAndTheLocalLicenceServerGivesNone()
        {
            // With no licence file and the licence server setting pointing at the local machine,
            // nothing can be found or installed.
            using (new LicenceTestState("LocalLicenceServer", "127.0.0.1"))
            {
                LicenceStatus? status = null;
                // The status arrives through the callback; if the callback is never raised it
                // stays null and the assertion fails.
                LicenseFunctions.UpdateSystemLicenseFromWeb((sender, e) => status = e.LicenseStatus);

                Assert.Equal(LicenceStatus.SystemLicenseNotFound, status);
                Assert.False(LicenseFunctions.InstallFromLocalLicenceServer());
                Assert.False(LicenseFunctions.ZenneliaSystemLicenseExists());
            }
        }

        [Fact]
        public void DemoLicenceFindsNoLicenceOnTheWebAndStaysInstalled()
        {
            using (new LicenceTestState("AlternateServer", "http://127.0.0.1:8090/"))
            {
                // The demo licence is written to the system licence file, which Dispose removes
                // again.
                LicenseFunctions.CreateAndInstallDemoLicence();
                LicenceStatus? status = null;
                LicenseFunctions.UpdateSystemLicenseFromWeb((sender, e) => status = e.LicenseStatus);

                Assert.Equal(LicenceStatus.LicenceOnWebNotFound, status);
                var demo = new Zennelia.Security.LicenseData();
                demo.ReadFromCrypted(LicenseFunctions.SystemLicenseFilename());
                Assert.True(demo.IsDemo);
                Assert.Equal(13185, demo.ClientNumber);
                Assert.Empty(demo.GetLicenses());

                // installing the same licence again is reported, not done
                string copy = Path.GetTempFileName();
                // A copy, so the install reads a different file with the same content as the
                // installed licence.
                File.Copy(LicenseFunctions.SystemLicenseFilename(), copy, true);
                Assert.Equal(LicenceStatus.SameLicenceInstalled, LicenseFunctions.UpdateAndInstallSystemLicense(copy, null));
                File.Delete(copy);
            }
        }

        /// <summary>
        /// Puts the machine-wide system licence aside and sets one user setting; both come back on
        /// Dispose.
        /// </summary>
        private sealed class LicenceTestState : IDisposable
        {
            private const string KeySettings = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";
            private readonly string _licence = LicenseFunctions.SystemLicenseFilename();
            private readonly string _name;
            private readonly object _saved;

            public LicenceTestState(string name, string value)
            {
                // An existing licence is renamed, not deleted, so Dispose can bring it back.
                if (File.Exists(_licence)) { File.Move(_licence, _licence + ".aside"); }
                _name = name;
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeySettings))
                {
                    // Null when the setting did not exist; Dispose then deletes it instead of
                    // restoring a value.
                    _saved = key.GetValue(name);
                    key.SetValue(name, value);
                }
            }

            public void Dispose()
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeySettings))
                {
                    if (_saved == null) { key.DeleteValue(_name, false); }
                    else { key.SetValue(_name, _saved); }
                }
                // Removes whatever licence the test installed before the original returns;
                // File.Delete does not throw for a missing file.
                File.Delete(_licence);
                if (File.Exists(_licence + ".aside")) { File.Move(_licence + ".aside", _licence); }
            }
        }
    }
}
