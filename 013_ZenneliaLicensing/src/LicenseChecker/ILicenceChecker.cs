using System;

namespace Zennelia.Licensing.LicenseChecker
{
    /// <summary>
    /// System licence checks of one program.
    /// </summary>
    internal interface ILicenceChecker
    {
        bool IsZenneliaMasterKey();
        bool IsDemo();
        bool IsExtendedLicenceCheckActive();
        bool HasLicenceKey(int featureKey);
        bool IsDemoStateActive(int featureKey);
        string GetFeatureName(int featureKey);
        /// <summary>
        /// CanExtensionAsDemo asks, UseExtensionAsDemo acts; both take a feature key, like the demo
        /// time queries below.
        /// </summary>
        bool CanExtensionAsDemo(int featureKey);
        void UseExtensionAsDemo(int featureKey);
        TimeSpan GetRemainingTime(int featureKey);
        bool IsLastDemoDay(int featureKey);
    }
}
