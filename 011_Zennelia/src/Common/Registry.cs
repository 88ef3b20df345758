using System;
using Microsoft.Win32;
using Zennelia.Security;

namespace Zennelia.Common
{
    /// <summary>
    /// Reads the product's settings under HKCU, falling back to HKLM.
    /// </summary>
    public static class Registry
    {
        internal const string KeyZennelia = @"Software\Valsatec + Beldevan GmbH";
        internal const string KeyGlobals = KeyZennelia + @"\Globals";
        internal const string KeySettings = KeyGlobals + @"\Settings";
        internal const string KeyDirectories = KeyGlobals + @"\Directories";
        private const string KeyServer = KeyGlobals + @"\Server";

        private const string DownloadProxyPassword = "DownloadProxyPassword";
        private const string DownloadProxyPwCoded = "DownloadProxyPWCoded";

        public static string UserPathCU => Zennelia.Environment.UserPathCU;

        /// <summary>
        /// Value under Globals\Settings (HKCU, else HKLM); def when missing or not a number.
        /// </summary>
        public static int GetSettings(string name, int def)
        {
            var value = GetValue(KeySettings, name, true, true);
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : def;
        }

        /// <summary>
        /// Database server value under Globals\Server (HKCU, else HKLM); def when missing.
        /// </summary>
        public static object GetServerValue(string name, object def)
        {
            return GetValue(KeyServer, name, true, true) ?? def;
        }

        public static bool IsZenneliaInternal()
        {
            return Convert.ToString(GetValue(KeyGlobals, "ZenneliaInternal", true, false)) == "1";
        }

        public static bool IsInstallZennelia()
        {
            return GetSettings("InstallZennelia", 1) == 1;
        }

        /// <summary>
        /// gets proxy registry data - first check the given registry, then the 32bit local machine registry 
        /// </summary>
        public static string GetProxyData(RegistryKey baseKey, string key)
        {
            // A null subkey and a missing value are treated alike, both trigger the 32-bit fallback.
            RegistryKey regKey = baseKey.OpenSubKey(KeySettings);
            if (regKey?.GetValue(key) == null)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                regKey = baseKey.OpenSubKey(KeySettings);
            }

            if (regKey?.GetValue(key) != null)
            {
                string value = regKey.GetValue(key).ToString();

                // check for encrypted password
                if (key == DownloadProxyPassword && GetProxyData(Microsoft.Win32.Registry.LocalMachine, DownloadProxyPwCoded) == "1")
                {
                    using (var decrypter = new Encrypter())
                    {
                        return decrypter.Decrypt(value);
                    }
                }
                return value;
            }
            return "";
        }

        /// <summary>
        /// Reads a value of the given key from HKCU (when currentUser), else from HKLM (when
        /// localMachine); null when missing.
        /// </summary>
        internal static object GetValue(string keyPath, string name, bool currentUser, bool localMachine)
        {
            if (currentUser)
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    var value = key?.GetValue(name);
                    if (value != null) { return value; }
                }
            }
            if (!localMachine) { return null; }
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key?.GetValue(name);
            }
        }
    }
}
