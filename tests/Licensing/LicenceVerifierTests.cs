/*
 * Drives LicenceVerifier, the MultiWeb release and the licence checker the way a calling program
 * does, after the fixture's NoLicence or DemoLicence has set up the licence state. The
 * asynchronous checks report through the CheckCompleted and FeatureCheckCompleted events. The
 * tests wait for those events with a timeout before asserting on their arguments. Several results
 * come from a licence server that refuses the test program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennelia.Licensing;
using Zennelia.Licensing.Licence;
using static Zennelia.Tests.Licensing.LicensingFixture;

namespace Zennelia.Tests.Licensing
{
    /// <summary>
    /// The public API of Zennelia.Licensing.dll as an engineering program calls it.
    /// </summary>
    [Collection("Licensing")]
    public class LicenceVerifierTests
    {
        [Fact]
        public void WithoutLicenceFileNothingIsLicensed()
        {
            NoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                // TLS 1.2 is expected in the process-wide SecurityProtocol once a verifier exists,
                // even without a licence file.
                Assert.True(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12));
                Assert.False(verifier.IsLicensingAvailable(ProgramKey));
                Assert.False(verifier.IsDCDongleDeactivated());
                Assert.False(verifier.IsVersionLicensed("2024.1"));
                // Without a licence file every check is false, and the last base check message is
                // the library's German not-found text.
                Assert.Equal("Die Lizenzinformation wurde nicht gefunden!", verifier.GetLastBaseLicenseCheckMessage());
                Assert.False(verifier.IsProgramLicensed(ProgramKey));
                Assert.False(verifier.IsFeatureLicensed(ProgramKey, OptionKey));
            }
        }

        [Fact]
        public void CheckAsyncIsDeniedByTheLicenceServer()
        {
            DemoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                LicenceVerifierArgs result = null;
                var done = new ManualResetEventSlim();
                verifier.CheckCompleted += (sender, args) => { result = args; done.Set(); };
                verifier.CheckAsync();

                // The handler only stores the args and sets the event. Wait allows up to 90
                // seconds for the server's answer, and a timeout fails the test before result is
                // read.
                Assert.True(done.Wait(TimeSpan.FromSeconds(90)));
                Assert.Equal(CheckResult.Denied, result.VerifierResult);
                Assert.Contains("TestPrg: No free network licence available.", result.Message);
                // A refusal is no outage: the offline grace is not started.
                Assert.Equal(DateTime.MinValue, Zennelia.Licensing.Common.Tools.GetLicenseData(true).WebLicenceErrorDate);
            }
        }

        [Fact]
        public void NoDongleWasPulledAndDisposeEndsTheChecks()
        {
            // IsLicenced holds the WPF wait window in its body, which Mono cannot load.
            DemoLicence();
            var verifier = new LicenceVerifier(ProgramKey);
            Assert.Equal(DialogResult.OK, verifier.ShowInvalidatedDialog(IntPtr.Zero));
            verifier.Dispose();
            // After Dispose, starting another check throws ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => verifier.CheckAsync());
        }

        [Fact]
        public void AreLicencedRefusesEveryKey()
        {
            DemoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                var results = verifier.AreLicenced(new List<int> { ProgramKey }, new List<int> { OptionKey });
                // Results holds one entry per key asked for, the program and the option, and none
                // of them is true.
                Assert.Equal(new[] { ProgramKey, OptionKey }, results.Results.Keys.OrderBy(c => c));
                Assert.DoesNotContain(true, results.Results.Values);
            }
        }

        [Fact]
        public void FeatureWithoutLicenceIsDeniedAlsoAfterTheLicenceCheckRefusedIt()
        {
            NoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                // AreLicenced runs first, and CheckFeatureLicense still says false afterwards,
                // both for the option and for the program key itself.
                Assert.DoesNotContain(true, verifier.AreLicenced(new List<int> { ProgramKey }, new List<int> { OptionKey }).Results.Values);
                Assert.False(verifier.CheckFeatureLicense(IntPtr.Zero, ProgramKey, OptionKey));
                Assert.False(verifier.CheckFeatureLicense(IntPtr.Zero, ProgramKey, ProgramKey));

                var previous = SynchronizationContext.Current;
                // A WinForms context is installed for the asynchronous feature check, and the loop
                // below pumps messages with DoEvents so posted callbacks can run. The previous
                // context is restored in finally.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                try
                {
                    LicenceVerifierArgs result = null;
                    verifier.FeatureCheckCompleted += (sender, args) => result = args;
                    verifier.CheckFeatureLicenseAsync(OptionKey, IntPtr.Zero);
                    // The loop stops on a result or after 30 seconds; after a timeout result is
                    // still null and the next line fails with a NullReferenceException.
                    var end = DateTime.Now.AddSeconds(30);
                    while (result == null && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.Equal(CheckResult.Denied, result.VerifierResult);
                    Assert.Equal(OptionKey, result.LicenseKey);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
        }

        [Fact]
        public void DemoLicenceGivesFeaturesAsDemo()
        {
            DemoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                var checker = new Zennelia.Licensing.LicenseChecker.LicenceCheckerTools4(ProgramKey, 2024, 1);
                Assert.True(checker.IsDemo());
                // Under the demo licence the feature check passes, unlike in the no-licence test.
                Assert.True(verifier.CheckFeatureLicense(IntPtr.Zero, ProgramKey, OptionKey));
            }
        }

        [Fact]
        public void ReleaseReachesTheLicenceServer()
        {
            DemoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                // AdditionalKeysToRelease is static, so the option key is queued here and the
                // release below is done by a separate MultiWeb with its own LicenceReaderWriter.
                LicenceVerifier.AdditionalKeysToRelease.Add(OptionKey);
                new MultiWeb(new LicenceReaderWriter()).LicenceRelease(ProgramKey);
                // The keys are cleared only after the server took the release.
                Assert.Empty(LicenceVerifier.AdditionalKeysToRelease);
            }
        }
    }
}
