/*
 * Process-wide flags marking which background checks are running; all start false and are plain
 * fields without locking.
 */
namespace SelroVo.Models
{
    public static class MyGlobals
    {
        public static bool TaskDbCheckRunning;
        public static bool PatchCheckRunning;
        public static bool ReleaseCheckRunning;
        public static bool FSNCheckRunning;
        public static bool LicenseCheckRunning;
        public static bool DbAvailableCheckRunning;
    }
}
