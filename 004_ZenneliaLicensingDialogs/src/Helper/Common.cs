/*
 * Helpers for the licensing dialogs: one opens the licensing help PDF from a German or
 * international folder picked by shell language, the other makes sure a WPF Application exists and
 * keeps it in MyApplication with explicit shutdown.
 */
using Zennelia.Licensing.Dialogs.Properties;
using System.Diagnostics;
using System.Windows;

namespace Zennelia.Licensing.Dialogs.Helper
{
    public static class Common
    {
        internal static Application MyApplication;

        /// <summary>
        /// Öffnet die PDF-Hilfe der Lizenzierung
        /// </summary>
        public static void OpenHelpPdfUrl()
        {
            // Language id 1031 selects the German folder; any other id falls back to the
            // international folder.
            string host = Zennelia.Licensing.Common.Tools.GetLanguageShellId() == 1031 ? "Zennelia_German" : "INTERNATIONAL";
            try
            {
                // Any exception while launching the URL is caught and ignored, so callers never
                // see it.
                System.Diagnostics.Process.Start(@"http://www.zennelia.example/Release/" + host + @"/ZenneliaLicenseHelp.pdf");
            }
            catch (System.Exception)
            {

            }
        }
        public static void SetApplication()
        {
            if (Application.Current == null)
            {
                // WPF allows only one Application per AppDomain, so it is created once and cached.
                if (MyApplication == null)
                {
                    MyApplication = new Application();
                    MyApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                }                    
            }
            else
            {
                MyApplication = Application.Current;
                MyApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }            
        }
    }
}
