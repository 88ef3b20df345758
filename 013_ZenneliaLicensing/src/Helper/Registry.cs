using Microsoft.Win32;

namespace Zennelia.Licensing.Helper
{
    internal static class Registry
    {
        private const string KeyDemo = @"Software\Valsatec + Beldevan GmbH\Globals\Licensing\FeatureDemo";

        /// <summary>
        /// Writable HKCU key with the day each add-on demo message was last shown.
        /// </summary>
        internal static RegistryKey GetDemoRootKey()
        {
            return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyDemo);
        }
    }
}
