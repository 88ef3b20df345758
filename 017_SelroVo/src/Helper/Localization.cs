using System;
using System.Globalization;
using System.Threading;
using SelroVo.Registry;

namespace SelroVo.Helper
{
    /// <summary>
    /// Language of the administration programs: HKCU setting LanguageAdmin (LCID), else
    /// LanguageShell, else the current UI culture.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Sets the UI culture of the thread and of threads started later.
        /// </summary>
        public static void SetUILanguage()
        {
            int lcid = GetAdminLanguage();
            if (lcid == CultureInfo.CurrentUICulture.LCID)
            {
                return;
            }

            try
            {
                CultureInfo culture = new CultureInfo(lcid);
                Thread.CurrentThread.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
            catch (CultureNotFoundException ex)
            {
                Logging.Default.Warning("SetUILanguage " + lcid + ": " + ex.Message);
            }
        }

        public static bool IsGermanAdminUI()
        {
            return IsLanguage(GetAdminLanguage(), "de");
        }

        public static bool IsFrenchAdminUI()
        {
            return IsLanguage(GetAdminLanguage(), "fr");
        }

        /// <summary>
        /// Language of the operating system's user interface.
        /// </summary>
        public static bool IsGermanSystemUI()
        {
            return CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "de";
        }

        private static int GetAdminLanguage()
        {
            int lcid = Functions.GetZenneliaCuSettingsInt(Constants.RegItemLanguageAdmin, 0);
            if (lcid == 0)
            {
                lcid = Functions.GetZenneliaCuSettingsInt(Constants.RegItemLanguageUI, 0);
            }

            return lcid > 0 ? lcid : CultureInfo.CurrentUICulture.LCID;
        }

        private static bool IsLanguage(int lcid, string twoLetterName)
        {
            try
            {
                return new CultureInfo(lcid).TwoLetterISOLanguageName == twoLetterName;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
