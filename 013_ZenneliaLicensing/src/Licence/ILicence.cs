using System.Collections.Generic;
using Zennelia.Licensing.Licence.Data;

namespace Zennelia.Licensing.Licence
{
    /// <summary>
    /// One licence method of the check chain.
    /// </summary>
    internal interface ILicence
    {
        /// <summary>
        /// Checks one program key by this method; the overload checks many program and feature keys
        /// at once.
        /// </summary>
        LicenceVerifierData IsValid(int prgKey);
        Dictionary<int, LicenceVerifierData> IsValid(IEnumerable<int> prgKeys, IEnumerable<int> features);
        ResultDetails GetResultDetails(int prgKey, LicenceVerifierData resultData);
        LicenceType GetLicenceType();
        void LicenceRelease(int prgKey);
        bool IsDongleType();
    }

    /// <summary>
    /// Web service calls of the web licence. The Get* calls ask, per customer number, how the user
    /// is to be named.
    /// </summary>
    internal interface ILicenseService
    {
        void ReleaseWebLicence(CustomerLicenceData data);
        void ReleaseWebLicenceWithFcc(CustomerLicenceData data);
        void ReleaseMultiple(CustomerLicenceData data, List<int> programKeys);
        bool GetAutoRegister(int customerNumber);
        bool GetUseMachineNameInsteadWindowsUser(int customerNumber);
        bool GetUseMachineAndUserNameInsteadWindowsUser(int customerNumber);
        LicenceVerifierData CheckLicenceAvailableWithFcc(CustomerLicenceData data);
        Dictionary<int, LicenceVerifierData> CheckLicencesAvailableWithFcc(List<CustomerLicenceData> data);
    }
}
