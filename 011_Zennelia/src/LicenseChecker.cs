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

        /// <summary>
        /// Replaced by an empty licence when reading fails, so GetLicenses still answers
        /// afterwards.
        /// </summary>
        private readonly LicenseData _licence = new LicenseData();
        private readonly int _prgKey;
        private readonly Lazy<bool> _isDemo;
        private string _errorMessage;

        /// <summary>
        /// A Demo subfolder next to the system licence file.
        /// </summary>
        public static string DemoFilesPath => Path.Combine(Path.GetDirectoryName(LicenseData.SystemLicenseFile), "Demo");

        public LicenseChecker(int prgKey, int year, int version)
        {
            _prgKey = prgKey;
            // Lazy, because the first read of IsDemo may write the demo file and start the month.
            _isDemo = new Lazy<bool>(GetIsDemo);
            try
            {
                _licence.ReadFromCrypted(LicenseData.SystemLicenseFile);
            }
            catch (Exception ex)
            {
                _licence = new LicenseData();
                // A missing file and an unreadable file get different messages; IsLicensed stays
                // false in both cases.
                _errorMessage = ex is FileNotFoundException || ex is DirectoryNotFoundException ? Resources.MSG_LicenseNotFound : Resources.MSG_LicenseReadError;
                return;
            }
            // Any entry with this program key and a covering version is enough.
            IsLicensed = _licence.GetLicenses().Any(c => c.Key == prgKey && IsVersionCovered(c.Version, year, version));
        }

        /// <summary>
        /// The licence lists the program for this version or a newer one.
        /// </summary>
        public bool IsLicensed { get; }

        /// <summary>
        /// Not licensed, but a demo licence whose month for this program has not run out; the
        /// month starts at the first question.
        /// </summary>
        public bool IsDemo => _isDemo.Value;

        public string LicenseMessage
        {
            get
            {
                if (IsLicensed)
                {
                    return "";
                }
                // Read before the error check, because starting the demo may set _errorMessage.
                var isDemo = IsDemo;
                if (_errorMessage != null)
                {
                    return _errorMessage;
                }
                if (!_licence.IsDemo)
                {
                    return Resources.MSG_LicenseNotValid;
                }
                if (!isDemo)
                {
                    // Falls back to the key when the program is not in the catalogue.
                    return string.Format(Resources.MSG_DemoLicenseExpired, ProgramList.Instance[_prgKey]?.Name ?? _prgKey.ToString());
                }
                var remaining = GetRemainingDemoTime(_prgKey);
                // Values are truncated. For example, 2.5 days left shows 2 days, and 0.4 days
                // shows 9 hours.
                return remaining.TotalDays >= 1 ? string.Format(Resources.MSG_PrgDemoDays, (int)remaining.TotalDays) : string.Format(Resources.MSG_PrgDemoHours, (int)remaining.TotalHours);
            }
        }

        public bool HasZenneliaMasterKey => HasLicenseKey(MasterKey);

        public bool HasLicenseKey(int key)
        {
            return _licence.GetLicenses().Any(c => c.Key == key);
        }

        public bool IsDemoStateActive(int featureKey)
        {
            return File.Exists(GetDemoFile(featureKey));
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
                WriteDemoStart(featureKey, DateTime.Now);
            }
        }

        public void SetDemoExpired(int featureKey)
        {
            // A start at DateTime.MinValue makes the remaining time zero. Because the file exists,
            // UseExtensionAsDemo will not restart it.
            WriteDemoStart(featureKey, DateTime.MinValue);
        }

        /// <summary>
        /// Time left of the demo, at most one month; zero when not started or unreadable.
        /// </summary>
        public TimeSpan GetRemainingDemoTime(int featureKey)
        {
            try
            {
                long ticks;
                using (var encrypter = new Encrypter())
                {
                    // Any failure here means zero: a missing file, bad Base64, failed decryption
                    // or text that is not a number.
                    ticks = long.Parse(encrypter.Decrypt(File.ReadAllText(GetDemoFile(featureKey))));
                }
                var length = TimeSpan.FromDays(DemoDays);
                var remaining = new DateTime(ticks) + length - DateTime.Now;
                // Clamped to 0..30 days, because a start in the future would give more than a
                // month. For example, a start 10 days ago leaves 20 days.
                return remaining < TimeSpan.Zero ? TimeSpan.Zero : (remaining > length ? length : remaining);
            }
            catch (Exception)
            {
                return TimeSpan.Zero;
            }
        }

        private bool GetIsDemo()
        {
            if (IsLicensed || !_licence.IsDemo)
            {
                return false;
            }
            try
            {
                // The first call records the start; later calls leave it unchanged.
                UseExtensionAsDemo(_prgKey);
            }
            catch (OperationFailedException ex)
            {
                // Kept so that LicenseMessage shows why the demo could not start.
                _errorMessage = ex.Message;
                return false;
            }
            return CanExtensionAsDemo(_prgKey);
        }

        private static bool IsVersionCovered(string licensedVersion, int year, int version)
        {
            try
            {
                var licensedYear = ProgramVersionParser.ParseYear(licensedVersion);
                // For example, a licence of "24/2" covers 2024 revisions up to 2 and every 2023
                // version, but not 2025.
                return licensedYear > year || (licensedYear == year && ProgramVersionParser.ParseRevision(licensedVersion) >= version);
            }
            catch (FormatException)
            {
                // A malformed licence version covers nothing.
                return false;
            }
        }

        private static string GetDemoFile(int key)
        {
            return Path.Combine(DemoFilesPath, key + ".demo");
        }

        private static void WriteDemoStart(int key, DateTime start)
        {
            try
            {
                // Creates the Demo folder on first use; an existing folder is fine.
                Directory.CreateDirectory(DemoFilesPath);
                using (var encrypter = new Encrypter())
                {
                    File.WriteAllText(GetDemoFile(key), encrypter.Encrypt(start.Ticks.ToString()));
                }
            }
            catch (Exception ex)
            {
                // Every failure becomes OperationFailedException, which is the one type GetIsDemo
                // catches.
                throw new OperationFailedException(Resources.MSG_ManageDemoStateFailed + " " + ex.Message);
            }
        }
    }
}
