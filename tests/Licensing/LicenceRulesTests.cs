using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zennelia.Licensing;
using Zennelia.Licensing.Licence;
using Zennelia.Security;
using static Zennelia.Tests.Licensing.LicensingFixture;

namespace Zennelia.Tests.Licensing
{
    /// <summary>
    /// The rules the licence verdicts rest on.
    /// </summary>
    [Collection("Licensing")]
    public class LicenceRulesTests
    {
        /// <summary>
        /// An ILicence with a fixed answer that records whether it was asked; these tests do not
        /// use the multi-key check.
        /// </summary>
        private class FixedLicence : ILicence
        {
            private readonly LicenceVerifierResult _result;
            internal bool Asked;

            internal FixedLicence(LicenceVerifierResult result) { _result = result; }
            public LicenceVerifierData IsValid(int prgKey) { Asked = true; return new LicenceVerifierData(_result, null); }
            public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features) { throw new NotSupportedException(); }
            public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData) { return new ResultDetails(_result.ToString(), "", _result, LicenceType.None); }
            public LicenceType GetLicenceType() { return LicenceType.None; }
            public void LicenceRelease(int prgKey) { }
            public bool IsDongleType() { return false; }
        }

        [Fact]
        public void ChainOrderAndFirstDecidingMethodWins()
        {
            DemoLicence();
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                // The order in which the verifier asks the checkers for the program.
                Assert.Equal(new[] { typeof(ExtendedCheckDeactivated), typeof(Unlock), typeof(MultiWeb), typeof(Activation) },
                    verifier.GetLicenceCheckers(new List<int> { ProgramKey }).Select(c => c.GetType()));

                // Blocked decides before the third licence: the check fails and Available is never
                // asked.
                var blocked = new[] { new FixedLicence(LicenceVerifierResult.NotAvailable), new FixedLicence(LicenceVerifierResult.Blocked), new FixedLicence(LicenceVerifierResult.Available) };
                Assert.False(verifier.CheckLicenseTypesInternal(blocked, ProgramKey));
                Assert.False(blocked[2].Asked);

                // The chain ends in success before the third licence is reached.
                var temporary = new[] { new FixedLicence(LicenceVerifierResult.Version114), new FixedLicence(LicenceVerifierResult.AvailableTemporarily), new FixedLicence(LicenceVerifierResult.Available) };
                Assert.True(verifier.CheckLicenseTypesInternal(temporary, ProgramKey));
                Assert.False(temporary[2].Asked);
            }
        }

        [Fact]
        public void OfflineGraceRunsFourDaysFromTheFirstFailure()
        {
            DemoLicence();
            var reader = new LicenceReaderWriter();
            var web = new MultiWeb(reader);
            var outage = new LicenceVerifierData(LicenceVerifierResult.ServerNotReachable, null);

            // The first outage still counts as Available and stores the error date the grace runs
            // from.
            Assert.Equal(LicenceVerifierResult.Available, web.GetResultDetails(ProgramKey, outage).Result);
            Assert.NotEqual(DateTime.MinValue, Zennelia.Licensing.Common.Tools.GetLicenseData(true).WebLicenceErrorDate);

            // Two days into the outage the licence is only temporary, and the message shows 2
            // days.
            reader.SetWebLicenceErrorDate(DateTime.Now.AddDays(-2));
            var details = web.GetResultDetails(ProgramKey, outage);
            Assert.Equal(LicenceVerifierResult.AvailableTemporarily, details.Result);
            Assert.Contains("2 days", details.Message);

            // One minute past four days the grace is over.
            reader.SetWebLicenceErrorDate(DateTime.Now.AddDays(-4).AddMinutes(-1));
            Assert.Equal(LicenceVerifierResult.NotAvailable, web.GetResultDetails(ProgramKey, outage).Result);
        }

        [Fact]
        public void ExpiredUnlockAndActivationDatesAreRefusedAndReset()
        {
            DemoLicence();
            var reader = new LicenceReaderWriter();
            var document = reader.CreateXmlDocument();
            // Stored in round-trip format, one minute in the past, so the date has only just
            // expired.
            document.SelectSingleNode("/License/UnlockDateTo").InnerText = DateTime.Now.AddMinutes(-1).ToString("o");
            reader.WriteLicence(document);
            reader.SetActivationDate(DateTime.Now.AddMinutes(-1));

            Assert.Equal(LicenceVerifierResult.NotAvailable, new Unlock(reader).IsValid(ProgramKey).Result);
            Assert.Equal(LicenceVerifierResult.NotAvailable, new Activation(reader).IsValid(ProgramKey).Result);
            var stored = Zennelia.Licensing.Common.Tools.GetLicenseData(true);
            // Refusing an expired date also clears it in the stored licence.
            Assert.Equal(DateTime.MinValue, stored.UnlockDateTo);
            Assert.Equal(DateTime.MinValue, stored.ActivationDate);
        }

        [Fact]
        public void DemoLastsOneMonth()
        {
            DemoLicence();
            var checker = new LicenseChecker(ProgramKey, 2024, 1);
            Assert.True(checker.IsDemo);
            Assert.False(checker.IsLicensed);
            Assert.Contains("noch 29 Tage", checker.LicenseMessage);

            checker.UseExtensionAsDemo(OptionKey);
            Assert.True(checker.IsDemoStateActive(OptionKey));
            // An option demo started now has just under 30 days left.
            Assert.InRange(checker.GetRemainingDemoTime(OptionKey).TotalDays, 29.9, 30);
            checker.SetDemoExpired(OptionKey);
            // Once set expired, the option cannot be demoed again, and the verifier no longer sees
            // demo mode.
            Assert.False(checker.CanExtensionAsDemo(OptionKey));
            var tools = new Zennelia.Licensing.LicenseChecker.LicenceCheckerTools4(ProgramKey, 2024, 1);
            using (var verifier = new LicenceVerifier(ProgramKey))
            {
                Assert.False(verifier.IsInDemoMode(IntPtr.Zero, OptionKey, tools));
            }

            // The program's demo started at its first check; once over, the demo licence grants nothing.
            checker.SetDemoExpired(ProgramKey);
            // A new checker reads the expired program demo.
            checker = new LicenseChecker(ProgramKey, 2024, 1);
            Assert.False(checker.IsDemo);
            Assert.Equal("Ihre TestPrg Demo-Lizenz ist abgelaufen", checker.LicenseMessage);
        }

        [Fact]
        public void UnreadableLicenceFileGrantsNothing()
        {
            NoLicence();
            // Bytes the reader cannot read as a licence.
            File.WriteAllBytes(LicenseData.SystemLicenseFile, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
            var checker = new LicenseChecker(ProgramKey, 0, 0);
            Assert.False(checker.IsLicensed || checker.IsDemo || checker.HasZenneliaMasterKey);
            Assert.Equal("Fehler beim Lesen der Lizenzdaten!", checker.LicenseMessage);
            // With no readable licence the customer number is 0.
            Assert.Equal(0, Zennelia.Licensing.Common.Tools.GetCustomerNumber());
        }

        [Fact]
        public void LocalNetworkServerRefusal()
        {
            DemoLicence();
            // Under the demo licence the local network refuses, and the details keep that verdict.
            var local = new LocalNetwork(new LicenceReaderWriter());
            var data = local.IsValid(ProgramKey);
            Assert.Equal(LicenceVerifierResult.NotAvailable, data.Result);
            Assert.Equal(LicenceVerifierResult.NotAvailable, local.GetResultDetails(ProgramKey, data).Result);
        }
    }
}
