using System;

namespace Zennelia.Webservice.Client.Helper
{
  /// <summary>
  /// Machine details from the registry that the unique identifier is built from.
  /// </summary>
  public static class Registry
  {
    /// <summary>
    /// Windows installation GUID and processor name; values missing on this machine stay empty.
    /// </summary>
    public static String GetUniqueIdentifierInfo()
    {
      return "MachineGuid >> " + GetLocalMachineValue(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid") +
             "\nCPU >> " + GetLocalMachineValue(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
    }

    private static String GetLocalMachineValue(String keyPath, String name)
    {
      using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
               Microsoft.Win32.RegistryView.Registry64).OpenSubKey(keyPath))
      {
        return key?.GetValue(name)?.ToString() ?? "";
      }
    }
  }
}
