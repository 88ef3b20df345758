using System.Windows.Forms;

namespace Zennelia.InstallSync.Helper
{
  /// <summary>
  /// Reads, writes and deletes proxy values under the Settings key, falling back to the 32-bit HKLM
  /// view when the given key lacks the value.
  /// </summary>
  public static class Registry
  {

    private static string KeyZennelia = @"Software\Valsatec + Beldevan GmbH";
    private static readonly string KeySettings = KeyZennelia + @"\Globals\Settings";

    public const string DownloadProxy = "DownloadProxy";
    public const string DownloadProxyPassword = "DownloadProxyPassword";
    public const string DownloadProxyUsername = "DownloadProxyUsername";
    public const string NoSystemProxyCheck = "NoSystemProxyCheck";
    public const string DownloadProxyPwCoded = "DownloadProxyPWCoded";

    private const string InstallZenneliaName = "Valsatec + Beldevan GmbH";

    /// <summary>
    /// gets proxy registry data - first check the given registry, then the 32bit local machine registry 
    /// </summary>
    public static string GetProxyData(Microsoft.Win32.RegistryKey baseKey, string key)
    {
      // Missing values in both views yield an empty string, never null.
      string value;

      // A null subkey and a missing value are treated alike, both trigger the 32-bit fallback.
      Microsoft.Win32.RegistryKey regKey = baseKey.OpenSubKey(KeySettings);
      // check 32-64BIt registry virtualisation...
      if (regKey?.GetValue(key) == null)
      {
        // Take care! If setupartifact is opended and confirmed...HKEY_LOCAL_MACHINE-32bit is written but wouldn't be found wothout these lines because the installer uses 64bit!!!!
        baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
          Microsoft.Win32.RegistryView.Registry32);
        // The fallback always uses HKLM 32-bit, even when the caller passed a different hive.
        regKey = baseKey.OpenSubKey(KeySettings);
      }

      if (regKey?.GetValue(key) != null)
      {

        value = regKey.GetValue(key).ToString();

        // check for encrypted password
        if (key == DownloadProxyPassword && IsDownloadProxyPwCoded())
        {
          Encrypter decrypter = new();
          return decrypter.Decrypt(value);
        }
        return value;
      }
      return "";
    }

    /// <summary>
    /// proxy data pw might be coded by new install artifact
    /// </summary>
    private static bool IsDownloadProxyPwCoded()
    {
      // Reading the flag goes through GetProxyData, so it also gets the 32-bit fallback; the key
      // differs from the password key, so there is no recursion loop.
      return GetProxyData(Microsoft.Win32.Registry.LocalMachine, DownloadProxyPwCoded) == "1";
    }


    /// <summary>
    /// sets proxy registry data for both registries - encodes password in new installer context
    /// </summary>
    public static void SetProxData(Microsoft.Win32.RegistryKey baseKey, string key, string value)
    {
      Microsoft.Win32.RegistryKey regProKey = baseKey.OpenSubKey(KeySettings, true);

      if (regProKey == null)
      {
        // Reference comparison: only the static LocalMachine instance gets the 32-bit retry before
        // creating the key.
        if (baseKey == Microsoft.Win32.Registry.LocalMachine)
        {
          baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
          regProKey = baseKey.OpenSubKey(KeySettings, true);
        }

        if (regProKey == null)
          regProKey = baseKey.CreateSubKey(KeySettings, true);
      }

      if (regProKey != null)
      {
        // Gehe beim PW direkt sicher mit um...
        if (key == DownloadProxyPassword && IsDownloadProxyPwCoded())
        {
          Encrypter encrypter = new();
          value = encrypter.Encrypt(value);
        }

        regProKey.SetValue(key, value);
      }
    }

    /// <summary>
    /// deletes proxy registry data - first check the given registry, then the 32bit local machine registry 
    /// </summary>
    public static void DeleteProxData(Microsoft.Win32.RegistryKey baseKey, string key)
    {
      Microsoft.Win32.RegistryKey regProKey = baseKey.OpenSubKey(KeySettings, true);
      // check 32-64bit virtualisation...
      if (regProKey?.GetValue(key) == null)
      {
        // Take care! If setupartifact is opended and confirmed...HKEY_LOCAL_MACHINE-32bit is written but wouldn't be found wothout these lines because the installer uses 64bit!!!!
        baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
        Microsoft.Win32.RegistryView.Registry32);
        regProKey = baseKey.OpenSubKey(KeySettings, true);
      }

      // Passing false means a missing value is ignored instead of throwing.
      regProKey?.DeleteValue(key, false);
    }
  }
}
