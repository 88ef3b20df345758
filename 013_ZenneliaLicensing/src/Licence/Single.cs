/*
 * Checks single-workplace licences locally against the licence data returned by
 * Common.Tools.GetLicenseData(true), with no service call. An entry grants a key only if its
 * identifiers contain this workplace's hashed unique identifier and it lists that program. For key
 * 10176 it is enough that a matching entry lists any program at all. The batch overload reuses the
 * single check for each distinct key. Because nothing is reserved, release has nothing to give
 * back.
 */
using Zennelia.Licensing.Common;
using Zennelia.Licensing.Helper;
using Zennelia.Licensing.Licence.Data;
using Zennelia.Security;
using Zennelia.Webservice.Client.Helper;
using System.Collections.Generic;
using System.Linq;

namespace Zennelia.Licensing.Licence
{
    #region Single

    internal class Single : ILicence
    {
        #region ILicence

        public LicenceVerifierData IsValid(int prgKey)
        {
            // NotAvailable is the result whenever no entry matches, including when the licence
            // data lists no programs.
            var returnValue = new LicenceVerifierData(LicenceVerifierResult.NotAvailable, new LicenceDataSingleLicence());

            var singleLicencedPrograms = Common.Tools.GetLicenseData(true).SingleLicensedPrograms;
            var hashIdentifier = UniqueIdentifier.GetValue();

            foreach (var singleLicencedProgram in singleLicencedPrograms)
            {                
                // The identifier must match exactly. The first matching entry that grants the key
                // wins, and later entries are not examined.
                if (singleLicencedProgram.Identfiers.Any(i => i == hashIdentifier))
                {
                    if (prgKey == 10176)
                    {
                        if (singleLicencedProgram.Programs.Any())
                        {
                            return new LicenceVerifierData(LicenceVerifierResult.Available, new LicenceDataSingleLicence(hashIdentifier));
                        }
                    }
                    else if (singleLicencedProgram.Programs.FirstOrDefault(c => c.PrgKey == prgKey) != null)
                    {
                        return new LicenceVerifierData(LicenceVerifierResult.Available, new LicenceDataSingleLicence(hashIdentifier));
                    }
                }
            }

            return returnValue;
        }

        public Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features)
        {
            var results = new Dictionary<int, LicenceVerifierData>();

            foreach (var prgKey in prgKeys)
            {
                // Each key is checked once; a key that appears twice, or in both lists, keeps the
                // result of its first occurrence.
                if (!results.ContainsKey(prgKey))
                {
                    results.Add(prgKey, IsValid(prgKey));
                }
            }

            // Feature keys are validated exactly like program keys, against the same entries.
            foreach (var prgKey in features)
            {
                if (!results.ContainsKey(prgKey))
                {
                    results.Add(prgKey, IsValid(prgKey));
                }
            }

            return results;
        }

        public ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData)
        {
            string programName = prgKey.GetProgramNameByProgramKey();

            // The same not-available text is built whatever resultData.Result holds. The result
            // itself is passed through unchanged with the details.
            string description = prgKey != 10176 
                ? string.Format(Properties.Resources.LicenceNotAvailableSingle, programName)
                : Properties.Resources.LicenceNotAvailableSingleFcc;

            // Key 10176 uses its own fixed texts; every other key has its program name inserted
            // into the format.
            string toolTip = prgKey != 10176 
                ? string.Format(Properties.Resources.LicenceNotAvailableSingleTooltip, programName)
                : Properties.Resources.LicenceNotAvailableSingleTooltipFcc;

            return new ResultDetails(description, toolTip, resultData.Result, LicenceType.SingleLicence, resultData.Details);
        }

        public LicenceType GetLicenceType()
        {
            return LicenceType.SingleLicence;
        }
        /// <summary>
        /// Empty: IsValid only reads local licence data and reserves nothing.
        /// </summary>
        public void LicenceRelease(int prgKey)
        {
        }

        public bool IsDongleType()
        {
            return false;
        }

        #endregion ILicence
    }

    #endregion Single
}
