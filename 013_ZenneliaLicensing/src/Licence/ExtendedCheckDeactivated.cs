/*
 * Implements ILicence for the case where the extended licence check is deactivated, answering
 * every query from the configured licence method without checking a licence. Both IsValid
 * overloads build the same result, the other members return fixed values, and release does
 * nothing.
 */
using System.Collections.Generic;
using Zennelia.Common;
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Licence.Data;

namespace Zennelia.Licensing.Licence {
    internal class ExtendedCheckDeactivated : ILicence {
        public LicenceVerifierData IsValid(int prgKey) {
            // When Tools.GetLicenseData(true) reports Version114 the result is Version10,
            // otherwise Version114; details are always NoDetails with empty text.
            return new LicenceVerifierData(
                Tools.GetLicenseData(true).NewLicenseMethod == Security.NewLicenseMethod.Version114
                    ? LicenceVerifierResult.Version10
                    : LicenceVerifierResult.Version114, new LicenceDataWebMultiLicence(Detail.NoDetails, ""));
        }

        /// <summary>
        /// Program keys and feature keys fill one dictionary, so a key appearing twice, in either
        /// list or across both, makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features) {
            var dict = new Dictionary<int, LicenceVerifierData>();
            // The licence data is fetched again for every key, not once per call.
            foreach (var p in prgKeys)
                dict.Add(p, new LicenceVerifierData(
                    Tools.GetLicenseData(true).NewLicenseMethod == Security.NewLicenseMethod.Version114
                        ? LicenceVerifierResult.Version10
                        : LicenceVerifierResult.Version114, new LicenceDataWebMultiLicence(Detail.NoDetails, string.Empty)));

            foreach (var f in features)
                dict.Add(f, new LicenceVerifierData(
                    Tools.GetLicenseData(true).NewLicenseMethod == Security.NewLicenseMethod.Version114
                        ? LicenceVerifierResult.Version10
                        : LicenceVerifierResult.Version114, new LicenceDataWebMultiLicence(Detail.NoDetails, string.Empty)));

            return dict;
        }

        /// <summary>
        /// Copies result and details from resultData with empty texts and LicenceType.None; prgKey
        /// is ignored.
        /// </summary>
        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData) {
            return new ResultDetails("", "", resultData.Result, LicenceType.None, resultData.Details);
        }

        public LicenceType GetLicenceType() {
            return LicenceType.None;
        }

        public void LicenceRelease(int prgKey) {
        }

        public bool IsDongleType() {
            return false;
        }
    }
}
