using System;
using System.IO;
using System.Linq;
using Zennelia.Common;
using Zennelia.Properties;
using Zennelia.Security;

namespace Zennelia
{
    /// <summary>
    /// Checks the system licence for one program version. The demo state of programs and add-on
    /// modules lives in the demo files (DemoFilesPath, one file per key holding the encrypted demo
    /// start); a demo lasts one month from its start.
    /// </summary>
    public class LicenseChecker
    {
        private const int DemoDays = 30;
        private const int MasterKey = 20000;

        private readonly LicenseData _licence = new LicenseData();

        public static string DemoFilesPath => Path.Combine(Path.GetDirectoryName(LicenseData.SystemLicenseFile), "Demo");

        public LicenseChecker(int prgKey, int year, int version)
        {
            try
            {
                _licence.ReadFromCrypted(LicenseData.SystemLicenseFile);
            }
            catch (Exception ex)
            {
                _licence = new LicenseData();
                LicenseMessage = ex is FileNotFoundException || ex is DirectoryNotFoundException ? Resources.MSG_LicenseNotFound : Resources.MSG_LicenseReadError;
                return;
            }

            IsLicensed = _licence.GetLicenses().Any(c => c.Key == prgKey && IsVersionCovered(c.Version, year, version));
            if (IsLicensed)
            {
                LicenseMessage = "";
                return;
            }
            if (!_licence.IsDemo)
            {
                LicenseMessage = Resources.MSG_LicenseNotValid;
                return;
            }

            // A demo licence starts the program's demo at its first check.
            var demoKey = "P" + prgKey;
            try
            {
                if (!HasDemoStart(demoKey))
                {
                    WriteDemoStart(demoKey, DateTime.Now);
                }
            }
            catch (OperationFailedException ex)
            {
                LicenseMessage = ex.Message;
                return;
            }
            var remaining = GetRemainingDemoTime(demoKey);
            IsDemo = remaining > TimeSpan.Zero;
            if (!IsDemo)
            {
                LicenseMessage = string.Format(Resources.MSG_DemoLicenseExpired, ProgramList.Instance[prgKey]?.Name ?? prgKey.ToString());
            }
            else if (remaining.TotalDays >= 1)
            {
                LicenseMessage = string.Format(Resources.MSG_PrgDemoDays, (int)remaining.TotalDays);
            }
            else
            {
                LicenseMessage = string.Format(Resources.MSG_PrgDemoHours, (int)remaining.TotalHours);
            }
        }

        /// <summary>
        /// The licence lists the program for this version or a newer one.
        /// </summary>
        public bool IsLicensed { get; }

        /// <summary>
        /// Not licensed, but a demo licence whose month for this program has not run out.
        /// </summary>
        public bool IsDemo { get; }

        public string LicenseMessage { get; }

        public bool HasZenneliaMasterKey => HasLicenseKey(MasterKey);

        public bool HasLicenseKey(int key)
        {
            return _licence.GetLicenses().Any(c => c.Key == key);
        }

        public bool IsDemoStateActive(int featureKey)
        {
            return HasDemoStart(featureKey.ToString());
        }

        public bool CanExtensionAsDemo(int featureKey)
        {
            return GetRemainingDemoTime(featureKey) > TimeSpan.Zero;
        }

        /// <summary>
        /// Starts the add-on's demo unless it is already started.
        /// </summary>
        public void UseExtensionAsDemo(int featureKey)
        {
            if (!IsDemoStateActive(featureKey))
            {
                WriteDemoStart(featureKey.ToString(), DateTime.Now);
            }
        }

        public void SetDemoExpired(int featureKey)
        {
            WriteDemoStart(featureKey.ToString(), DateTime.MinValue);
        }

        public TimeSpan GetRemainingDemoTime(int featureKey)
        {
            return GetRemainingDemoTime(featureKey.ToString());
        }

        private static bool IsVersionCovered(string licensedVersion, int year, int version)
        {
            try
            {
                var licensedYear = ProgramVersionParser.ParseYear(licensedVersion);
                return licensedYear > year || (licensedYear == year && ProgramVersionParser.ParseRevision(licensedVersion) >= version);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static string GetDemoFile(string demoKey)
        {
            return Path.Combine(DemoFilesPath, demoKey + ".demo");
        }

        private static bool HasDemoStart(string demoKey)
        {
            return File.Exists(GetDemoFile(demoKey));
        }

        /// <summary>
        /// Time left of the demo, at most one month; zero when not started or unreadable.
        /// </summary>
        private static TimeSpan GetRemainingDemoTime(string demoKey)
        {
            try
            {
                long ticks;
                using (var encrypter = new Encrypter())
                {
                    ticks = long.Parse(encrypter.Decrypt(File.ReadAllText(GetDemoFile(demoKey))));
                }
                var length = TimeSpan.FromDays(DemoDays);
                var remaining = new DateTime(ticks) + length - DateTime.Now;
                return remaining < TimeSpan.Zero ? TimeSpan.Zero : (remaining > length ? length : remaining);
            }
            catch (Exception)
            {
                return TimeSpan.Zero;
            }
        }

        private static void WriteDemoStart(string demoKey, DateTime start)
        {
            try
            {
                Directory.CreateDirectory(DemoFilesPath);
                using (var encrypter = new Encrypter())
                {
                    File.WriteAllText(GetDemoFile(demoKey), encrypter.Encrypt(start.Ticks.ToString()));
                }
            }
            catch (Exception ex)
            {
                throw new OperationFailedException(Resources.MSG_ManageDemoStateFailed + " " + ex.Message);
            }
        }
    }
}
