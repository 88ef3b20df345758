/*
 * Adapts one Zennelia.LicenseChecker to ILicenceChecker. The checker is built once in the
 * constructor for a fixed program key, year and version, and every demo and licence query goes to
 * that same instance. IsExtendedLicenceCheckActive asks Helper.Tools for the licence method
 * instead. GetFeatureName uses the local option and program lists, so it works without the
 * checker.
 */
using System;
using System.Linq;
using Zennelia.Common;

namespace Zennelia.Licensing.LicenseChecker {
    /// <summary>
    /// Thin wrapper: every call is forwarded to one Zennelia.LicenseChecker built for a single
    /// program key, year and version.
    /// </summary>
    internal class LicenceCheckerTools4 : ILicenceChecker {
        /// <summary>
        /// Created only in the constructor and never replaced, so all calls share its state.
        /// </summary>
        private readonly Zennelia.LicenseChecker LicenceChecker;

        public LicenceCheckerTools4(int prgKey, int year, int version) {
            LicenceChecker = new Zennelia.LicenseChecker(prgKey, year, version);
        }

        public bool IsDemo() {
            return LicenceChecker.IsDemo;
        }

        public bool IsLicenced() {
            return LicenceChecker.IsLicensed;
        }

        public bool HasLicenceKey(int featureKey) {
            return LicenceChecker.HasLicenseKey(featureKey);
        }

        public bool IsDemoStateActive(int featureKey) {
            return LicenceChecker.IsDemoStateActive(featureKey);
        }

        public void UseExtensionAsDemo(int featureKey) {
            LicenceChecker.UseExtensionAsDemo(featureKey);
        }

        public bool CanExtensionAsDemo(int featureKey) {
            return LicenceChecker.CanExtensionAsDemo(featureKey);
        }

        public string GetLicenceMessage() {
            return LicenceChecker.LicenseMessage;
        }

        [Obsolete("Master key will not be available after introduction of 10 duke licensing system.")]
        public bool IsZenneliaMasterKey() {
            return LicenceChecker.HasZenneliaMasterKey;
        }

        public bool IsExtendedLicenceCheckActive() {
            // True only when the configured licence method is Version10, independent of the
            // checker.
            return Helper.Tools.GetLicenceMethod() == Security.NewLicenseMethod.Version10;
        }

        public string GetFeatureName(int featureKey) {
            var result = "";

            // Options are searched before programs, so a key found in both yields the option name.
            var predefinedOption = OptionList.CreateInstance().OptionsList.FirstOrDefault(c => c.Key == featureKey);
            if (predefinedOption != null) {
                result = predefinedOption.Name;
                return result;
            }

            // With no match FirstOrDefault returns a default pair whose Value is null, which sends
            // the method to the empty-string result.
            var program = ProgramList.Instance.Programms.FirstOrDefault(c => c.Key == featureKey);

            if (program.Value != null) {
                result = program.Value.Name;
                return result;
            }

            return result;
        }

        public void SetDemoExpired(int featureKey) {
            LicenceChecker.SetDemoExpired(featureKey);
        }

        public bool IsLastDemoDay(int featureKey) {
            // Example: 23.5 remaining hours counts as the last day, exactly 24 does not, and a
            // negative time also counts.
            return LicenceChecker.GetRemainingDemoTime(featureKey).TotalHours < 24;
        }

        public TimeSpan GetRemainingTime(int featureKey) {
            return LicenceChecker.GetRemainingDemoTime(featureKey);
        }
    }
}
