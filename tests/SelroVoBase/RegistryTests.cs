using System;
using Microsoft.Win32;
using SelroVo;
using SelroVo.Registry;
using Xunit;
using RegistrySettings = SelroVo.Registry.Settings;

namespace Zennelia.Tests.SelroVoBase
{
    public class RegistryTests
    {
        /// <summary>
        /// Each test uses its own sub key below this one and deletes it.
        /// </summary>
        private const string TestKey = @"Software\Valsatec + Beldevan GmbH\Tests";

        [Fact]
        public void ValueWrittenUnderAMissingKeyIsReadBackAndDeleted()
        {
            string name = "Value" + Guid.NewGuid().ToString("N");
            string key = TestKey + @"\" + name;
            try
            {
                // The key is created; the int 5 reads back as the string "5".
                Assert.True(Functions.SetRegValue(key, name, RegistryHive.CurrentUser, 5));
                Assert.Equal("5", Functions.GetRegValueCU(key, name));
                Assert.True(Functions.RegistryValueExist(key, name, RegistryHive.CurrentUser));

                Functions.DeleteEntryCU(key, name);
                Assert.Null(Functions.GetRegValueCU(key, name));
            }
            finally
            {
                // false: no error if the test already removed it.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void MissingValuesReadAsTheCallersExpect()
        {
            string name = "Missing" + Guid.NewGuid().ToString("N");

            // paths are used with Contains/StartsWith, management values with Convert.ToInt32
            Assert.Equal(string.Empty, Functions.GetZenneliaCuDirectories(name));
            // Machine paths also read as empty when missing.
            Assert.Equal(string.Empty, Functions.GetZenneliaLmDirectories(name));
            Assert.Null(Functions.GetZenneliaCuManagement(name));
            // A missing int value reads as 0, or the given default.
            Assert.Equal(0, Functions.GetZenneliaCuManagementInt(name));
            Assert.Equal(7, Functions.GetZenneliaCuSettingsInt(name, 7));
        }

        [Fact]
        public void NonNumericSettingGivesTheDefault()
        {
            string name = "Setting" + Guid.NewGuid().ToString("N");
            try
            {
                Functions.SetZenneliaCuSettings(name, "x");
                // A non-numeric value gives the default.
                Assert.Equal(1, Functions.GetZenneliaCuSettingsInt(name, 1));
                Functions.SetZenneliaCuSettings(name, 3);
                Assert.Equal(3, Functions.GetZenneliaCuSettingsInt(name, 1));
            }
            finally
            {
                Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, name);
            }
        }

        [Fact]
        public void SettingIsLockedOnlyWhenStoredInTheMachinesAdminSettings()
        {
            string name = "Locked" + Guid.NewGuid().ToString("N");
            try
            {
                Functions.SetZenneliaCuSettings(name, 1);
                // A user value alone does not lock the setting.
                Assert.False(Functions.CheckLockValue(name));

                Functions.SetRegValue(Constants.KeyZenneliaAdminSettings, name, RegistryHive.LocalMachine, 1);
                Assert.True(Functions.CheckLockValue(name));
            }
            finally
            {
                Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, name);
                Functions.DeleteEntryLM(Constants.KeyZenneliaAdminSettings, name);
            }
        }

        [Fact]
        public void ClearCheckStatusResetsTheUpdateResults()
        {
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaManagement,
                                        "PatchStatus", "ReleaseStatus", "FSOStatus", "PatchPending", "ReleasePending", "FSOPending", "FSORequired"))
            {
                // -1 marks a check that has started; the reset clears it too.
                Functions.SetZenneliaCuManagement("PatchStatus", -1);
                Functions.SetZenneliaCuManagement("ReleaseStatus", 2);
                Functions.SetZenneliaCuManagement("FSORequired", "update needed");

                Functions.ClearCheckStatus();

                Assert.Equal(0, Functions.GetZenneliaCuManagementInt("PatchStatus"));
                Assert.Equal(0, Functions.GetZenneliaCuManagementInt("ReleaseStatus"));
                Assert.Equal(string.Empty, Functions.GetZenneliaCuManagement("FSORequired"));
            }
        }

        [Fact]
        public void InternetCheckIsSuspendedAndNotificationsOnUntilSetOtherwise()
        {
            using (new RegistrySnapshot(RegistryHive.CurrentUser, Constants.KeyZenneliaSettings, "InternetCheckStatus", "UpdateNotifications"))
            {
                // Without values: checks suspended (0), notifications on.
                Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, "InternetCheckStatus");
                Functions.DeleteEntryCU(Constants.KeyZenneliaSettings, "UpdateNotifications");
                Assert.Equal(0, RegistrySettings.GetInternetCheckStatus());
                Assert.False(RegistrySettings.UpdateNotificationsDisabled());

                Functions.SetZenneliaCuSettings("InternetCheckStatus", 2);
                Assert.Equal(2, RegistrySettings.GetInternetCheckStatus());
                Functions.SetZenneliaCuSettings("InternetCheckStatus", 0);
                // 1 disables notifications.
                Functions.SetZenneliaCuSettings("UpdateNotifications", 1);
                Assert.Equal(0, RegistrySettings.GetInternetCheckStatus());
                Assert.True(RegistrySettings.UpdateNotificationsDisabled());
            }
        }
    }
}
