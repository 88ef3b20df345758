using System;
using System.Windows.Forms;

namespace Zennelia.Licensing
{
    /// <summary>
    /// Licence checks of an engineering program.
    /// </summary>
    public interface ILicenceVerifier : IDisposable
    {
        event EventHandler LicenceInvalidated;

        /// <summary>
        /// The overloads differ only in how the owner window is given: as a Form or as a native
        /// handle.
        /// </summary>
        bool IsLicenced(Form owner);
        bool IsLicenced(IntPtr owner);
        /// <summary>
        /// Checks several program and feature keys in one call.
        /// </summary>
        LicenceCheckResults AreLicenced(System.Collections.Generic.List<int> prgkeys, System.Collections.Generic.List<int> featureKeys);
        bool CheckFeatureLicense(Form owner, int programKey, int featureKey);
        bool CheckFeatureLicense(IntPtr owner, int programKey, int featureKey);
        bool IsFeatureLicensed(int programKey, int featureKey);
        bool IsProgramLicensed(int programKey);
        bool IsVersionLicensed(string programVersion);
        bool IsLicensingAvailable(int programkey);
        bool IsDCDongleDeactivated();
        string GetLastBaseLicenseCheckMessage();
        void ShowDetailsDialog(Form parentForm);
        void ShowDetailsDialog(IntPtr handle);
        DialogResult ShowInvalidatedDialog(Form parentForm);
        DialogResult ShowInvalidatedDialog(IntPtr handle);
    }

    /// <summary>
    /// Asynchronous licence checks (event-based).
    /// </summary>
    public interface ILicenceVerifierEap
    {
        /// <summary>
        /// Completion of CheckAsync and CheckFeatureLicenseAsync is reported only through these
        /// events, not through a return value.
        /// </summary>
        event EventHandler<LicenceVerifierArgs> CheckCompleted;
        event EventHandler<LicenceVerifierArgs> FeatureCheckCompleted;

        void CheckAsync();
        void CheckFeatureLicenseAsync(int featureKey, IntPtr owner);
    }
}
