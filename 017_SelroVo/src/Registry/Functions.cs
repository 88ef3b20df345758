using System;
using Microsoft.Win32;
namespace SelroVo.Registry
{
	/// <summary>
	/// Reads and writes values under the product's registry keys. A missing value reads as null,
	/// a missing directory value as "" and a missing number as 0 or the given default.
	/// </summary>
	public static class Functions
	{
		public static string GetRegValue(string key, string name, RegistryHive hive)
		{
			try
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
				using (RegistryKey subKey = baseKey.OpenSubKey(key))
				{
					return subKey?.GetValue(name)?.ToString();
				}
			}
			catch (Exception ex)
			{
				Logging.Default.Warning("GetRegValue " + key + "\\" + name + ": " + ex.Message);
				return null;
			}
		}
		public static string GetRegValueCU(string key, string name)
		{
			return Functions.GetRegValue(key, name, RegistryHive.CurrentUser);
		}
		/// <summary>
		/// Creates the key when missing. With showError a failed write is also shown to the user.
		/// </summary>
		public static bool SetRegValue(string key, string name, RegistryHive hive, object value, bool showError = false)
		{
			try
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
				using (RegistryKey subKey = baseKey.CreateSubKey(key))
				{
					subKey.SetValue(name, value ?? string.Empty);
				}
				return true;
			}
			catch (Exception ex)
			{
				Logging.Default.Error("SetRegValue " + hive + "\\" + key + "\\" + name + ": " + ex.Message);
				if (showError)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message);
				}
				return false;
			}
		}
		public static void DeleteEntryCU(string key, string name)
		{
			Functions.DeleteEntry(key, name, RegistryHive.CurrentUser);
		}
		public static void DeleteEntryLM(string key, string name)
		{
			Functions.DeleteEntry(key, name, RegistryHive.LocalMachine);
		}
		private static void DeleteEntry(string key, string name, RegistryHive hive)
		{
			try
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
				using (RegistryKey subKey = baseKey.OpenSubKey(key, true))
				{
					subKey?.DeleteValue(name, false);
				}
			}
			catch (Exception ex)
			{
				Logging.Default.Warning("DeleteEntry " + hive + "\\" + key + "\\" + name + ": " + ex.Message);
			}
		}
		public static bool RegistryValueExist(string key, string name, RegistryHive hive)
		{
			return Functions.GetRegValue(key, name, hive) != null;
		}
		/// <summary>
		/// Opens a key of the given hive and view; null when it does not exist.
		/// </summary>
		public static RegistryKey GetRegistryBaseKey(string key, bool writable, RegistryHive hive, RegistryView view)
		{
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
			{
				return baseKey.OpenSubKey(key, writable);
			}
		}
		public static string GetZenneliaCuDirectories(string name)
		{
			return Functions.GetRegValue(Constants.KeyZenneliaDirectories, name, RegistryHive.CurrentUser) ?? string.Empty;
		}
		public static void SetZenneliaCuDirectories(string name, string value)
		{
			Functions.SetRegValue(Constants.KeyZenneliaDirectories, name, RegistryHive.CurrentUser, value);
		}
		public static string GetZenneliaLmDirectories(string name)
		{
			return Functions.GetRegValue(Constants.KeyZenneliaDirectories, name, RegistryHive.LocalMachine) ?? string.Empty;
		}
		public static string GetZenneliaCuManagement(string name)
		{
			return Functions.GetRegValue(Constants.KeyZenneliaManagement, name, RegistryHive.CurrentUser);
		}
		public static int GetZenneliaCuManagementInt(string name)
		{
			return Functions.ToInt(Functions.GetZenneliaCuManagement(name), 0);
		}
		public static void SetZenneliaCuManagement(string name, object value)
		{
			Functions.SetRegValue(Constants.KeyZenneliaManagement, name, RegistryHive.CurrentUser, value);
		}
		public static int GetZenneliaLmManagementInt(string name)
		{
			return Functions.ToInt(Functions.GetRegValue(Constants.KeyZenneliaManagement, name, RegistryHive.LocalMachine), 0);
		}
		public static string GetZenneliaCuSettings(string name)
		{
			return Functions.GetRegValue(Constants.KeyZenneliaSettings, name, RegistryHive.CurrentUser);
		}
		public static int GetZenneliaCuSettingsInt(string name, int defaultValue = 0)
		{
			return Functions.ToInt(Functions.GetZenneliaCuSettings(name), defaultValue);
		}
		public static void SetZenneliaCuSettings(string name, object value)
		{
			Functions.SetRegValue(Constants.KeyZenneliaSettings, name, RegistryHive.CurrentUser, value);
		}
		/// <summary>
		/// Patch check results (PatchesResult, PatchesMessage, PatchesAvailableSince) go to the
		/// current user's Management key.
		/// </summary>
		public static void SetPatchResultToRegistry(string name, object value)
		{
			Functions.SetZenneliaCuManagement(name, value);
		}
		/// <summary>
		/// Resets the update check results before a new round of checks.
		/// </summary>
		public static void ClearCheckStatus()
		{
			Functions.SetZenneliaCuManagement(Constants.RegItemPatchStatus, 0);
			Functions.SetZenneliaCuManagement(Constants.RegItemReleaseStatus, 0);
			Functions.SetZenneliaCuManagement(Constants.RegItemFSOStatus, 0);
			Functions.SetZenneliaCuManagement(Constants.RegItemPatchPending, string.Empty);
			Functions.SetZenneliaCuManagement(Constants.RegItemReleasePending, string.Empty);
			Functions.SetZenneliaCuManagement(Constants.RegItemFSOPending, string.Empty);
			Functions.SetZenneliaCuManagement(Constants.RegItemFSORequired, string.Empty);
		}
		/// <summary>
		/// A setting is locked when the administrator has stored it under the machine's
		/// AdminSettings key.
		/// </summary>
		public static bool CheckLockValue(string valueName)
		{
			return !string.IsNullOrEmpty(valueName) && Functions.RegistryValueExist(Constants.KeyZenneliaAdminSettings, valueName, RegistryHive.LocalMachine);
		}
		private static int ToInt(string value, int defaultValue)
		{
			int result;
			return int.TryParse(value, out result) ? result : defaultValue;
		}
	}
}
