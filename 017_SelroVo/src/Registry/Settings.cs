namespace SelroVo.Registry
{
	/// <summary>
	/// Status values read from the current user's settings.
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Value 1 of ZenneliaDeveloper under Globals marks a developer workstation.
		/// </summary>
		public static bool GetDeveloperStatus()
		{
			return Functions.GetRegValueCU(Constants.KeyZenneliaGlobals, "ZenneliaDeveloper") == "1";
		}
		public static bool GetInternalStatus()
		{
			return Zennelia.Common.Registry.IsZenneliaInternal();
		}
		/// <summary>
		/// 0 suspends all checks (also while no value is stored, as UpdateFunctions reads it), 1 checks
		/// patches only, 2 checks everything.
		/// </summary>
		public static int GetInternetCheckStatus()
		{
			return Functions.GetZenneliaCuSettingsInt(Constants.RegItemInternetCheck, Constants.InternetCheckSuspended);
		}
		/// <summary>
		/// The settings grid stores 1 in UpdateNotifications to disable the notifier.
		/// </summary>
		public static bool UpdateNotificationsDisabled()
		{
			return Functions.GetZenneliaCuSettingsInt(Constants.RegItemDisableUpdateNotifications, 0) == 1;
		}
	}
}
