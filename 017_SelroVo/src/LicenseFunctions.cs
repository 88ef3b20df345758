using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SelroVo.Dialogs;
using SelroVo.IO;
using SelroVo.Logging;
using SelroVo.Net;
using SelroVo.Properties;
using SelroVo.Registry;
using Zennelia.Security;

namespace SelroVo
{
    /// <summary>
    /// Installs, checks and updates the system licence file of this computer.
    /// </summary>
    public static class LicenseFunctions
    {
        /// <summary>
        /// Customer number of the demo licence written when no licence is installed.
        /// </summary>
        private const int DemoCustomerNumber = 13185;
        private const string DemoCustomerName = "Demo";
        private const string LicenseFileFilter = "*.lic|*.lic|*.*|*.*";
        private const string LicenseAsciiFileName = "ZenneliaLicense.txt";
        private const string LicenseTempFolder = "ZenneliaLicense";
        private const string LocalLicenceServerShare = "Zennelia";
        /// <summary>
        /// Licence file setting holding the end (yyyy-MM-dd) of a runtime licence.
        /// </summary>
        private const string SettingRunTimeLicenseTo = "RunTimeLicenseTo";
        private const string DemoFilePattern = "*.demo";

        public static string SystemLicenseFilename()
        {
            return LicenseData.SystemLicenseFile;
        }

        public static bool ZenneliaSystemLicenseExists()
        {
            return File.Exists(SystemLicenseFilename());
        }

        /// <summary>
        /// Folder of the files made from the system licence (e.g. its text form); it goes with the
        /// system licence when that is deleted.
        /// </summary>
        public static string GetZenneliaLicenseTempPath()
        {
            return Path.Combine(Directories.GetTempPath(), LicenseTempFolder);
        }

        /// <summary>
        /// The identifier of this workplace that licences are registered for.
        /// </summary>
        public static string GetZenneliaID()
        {
            return Zennelia.Licensing.Common.Tools.GetUniqueIdentifier();
        }

        /// <summary>
        /// True when the licence is a runtime licence whose term has ended.
        /// </summary>
        public static bool RunTimeLicenseExpired
        {
            get
            {
                LicenseData licence = ReadSystemLicense();
                return licence != null &&
                       licence.Settings.TryGetValue(SettingRunTimeLicenseTo, out string value) &&
                       DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end) &&
                       DateTime.Now > end.AddDays(1);
            }
        }

        /// <summary>
        /// At start: an unreadable licence is marked in the user settings (LicenceDamaged) and kept.
        /// A missing one is left to the web update, which then looks on the local licence server and
        /// the stick.
        /// </summary>
        public static void CheckZenneliaLicense()
        {
            if (!ZenneliaSystemLicenseExists())
            {
                Default.Info("No system licence: " + SystemLicenseFilename());
                return;
            }

            bool damaged = ReadSystemLicense() == null;
            Functions.SetZenneliaCuSettings(Constants.RegItemLicenceDamaged, damaged ? 1 : 0);
            if (damaged)
            {
                Default.Error(Resources.ErrorReadingSystemLicence + ": " + SystemLicenseFilename());
            }
        }

        /// <summary>
        /// Writes the demo licence (demo customer, no licensed program) as system licence, unless a
        /// licence is installed.
        /// </summary>
        public static void CreateAndInstallDemoLicence()
        {
            if (ZenneliaSystemLicenseExists())
            {
                return;
            }

            try
            {
                LicenseData licence = new LicenseData { ClientNumber = DemoCustomerNumber, ClientName = DemoCustomerName, IsDemo = true };
                licence.SetLastUpdateDate(DateTime.Now);
                licence.WriteToCrypted(SystemLicenseFilename(), licence.GetKey());
                WriteZenneliaLicenseToAscii();
            }
            catch (Exception e)
            {
                Default.Error(e);
            }
        }

        /// <summary>
        /// Deletes the demo start files, so that each demo can be started again.
        /// </summary>
        public static bool DeleteDemoLicenseFiles()
        {
            string folder = Zennelia.LicenseChecker.DemoFilesPath;
            if (!Directory.Exists(folder))
            {
                return true;
            }

            foreach (string file in Directory.GetFiles(folder, DemoFilePattern))
            {
                Files.DeleteFile(file);
            }

            return Directory.GetFiles(folder, DemoFilePattern).Length == 0;
        }

        /// <summary>
        /// Unlocks the system licence for its ten days (the only term the licence file knows).
        /// </summary>
        public static bool UnlockLicense(int days)
        {
            LicenseData licence = ReadSystemLicense();
            if (licence == null)
            {
                return false;
            }

            try
            {
                licence.UnlockLicence();
                licence.WriteToCrypted(SystemLicenseFilename(), licence.GetKey());
                Default.Info($"System licence unlocked until {licence.UnlockDateTo} ({days} days requested)");
                return true;
            }
            catch (Exception e)
            {
                Default.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Asks for the password of the hotline. The hotline's password scheme is the vendor's and
        /// is not part of this code base, so no entered password is accepted here.
        /// </summary>
        public static bool ChecKZenneliaTempPassword(bool showInput, int requestedDay, IWin32Window owner)
        {
            using (InputPassword dialog = new InputPassword { ShowInput = showInput, RequestedDay = requestedDay })
            {
                dialog.ShowDialog(owner);
                Default.Info("Hotline password entered for request " + requestedDay + ": refused.");
            }

            return false;
        }

        /// <summary>
        /// Lets the user pick a licence file; "" when cancelled.
        /// </summary>
        public static string GetLicenceFromDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = LicenseFileFilter, Title = Resources.SearchLicenseFileOnDisk, CheckFileExists = true })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }

        public static bool CopyFileToSystemLicenseFile(string filename)
        {
            return Files.CopyFile(filename, SystemLicenseFilename());
        }

        /// <summary>
        /// Installs the licence file as system licence. An installed licence is replaced only by a
        /// licence of the same customer (any, for the demo licence) that is not older than it.
        /// </summary>
        /// <param name="path">The new licence file.</param>
        /// <param name="source">Where the file came from, for the log; may be null.</param>
        public static LicenceStatus UpdateAndInstallSystemLicense(string path, string source)
        {
            Default.Info($"Install licence {path} {source}");
            if (!File.Exists(path))
            {
                return LicenceStatus.UnknownSourceFile;
            }

            LicenseData newLicence = new LicenseData();
            try
            {
                newLicence.ReadFromCryptedLegacy(path);
            }
            catch (Exception e)
            {
                Default.Error(e);
                return LicenceStatus.ErrorReadingNewLicence;
            }

            if (ZenneliaSystemLicenseExists())
            {
                LicenseData oldLicence = ReadSystemLicense();
                if (oldLicence == null)
                {
                    return LicenceStatus.ErrorReadingSystemLicence;
                }

                if (oldLicence.CreateXmlDocument().OuterXml == newLicence.CreateXmlDocument().OuterXml)
                {
                    return LicenceStatus.SameLicenceInstalled;
                }

                if (!oldLicence.IsDemo && oldLicence.ClientNumber != DemoCustomerNumber && oldLicence.ClientNumber != newLicence.ClientNumber)
                {
                    return LicenceStatus.InvalidCustomerNumber;
                }

                if (newLicence.LastUpdateDate < oldLicence.LastUpdateDate)
                {
                    return oldLicence.IsActivationDateValid() ? LicenceStatus.OldLicenseWasActivated : LicenceStatus.OldLicenseWasUpdated;
                }

                if (newLicence.ExpirationDateSsvUpdate < oldLicence.ExpirationDateSsvUpdate)
                {
                    return LicenceStatus.NewLicenseIsOlder;
                }
            }

            if (!CopyFileToSystemLicenseFile(path))
            {
                return LicenceStatus.CopyFailed;
            }

            WriteZenneliaLicenseToAscii();
            return LicenceStatus.OK;
        }

        /// <summary>
        /// Fetches the customer's licence file from the licence address of the web server and
        /// installs it; reports SystemLicenseNotFound when no licence is installed.
        /// </summary>
        public static void UpdateSystemLicenseFromWeb(LicenseCheckCompletedEventHandler completed)
        {
            LicenceStatus status;
            if (!ZenneliaSystemLicenseExists())
            {
                status = LicenceStatus.SystemLicenseNotFound;
            }
            else
            {
                LicenseData licence = ReadSystemLicense();
                status = licence == null ? LicenceStatus.LicenseDamaged : UpdateFromWeb(licence.ClientNumber);
            }

            Default.Info("UpdateSystemLicenseFromWeb: " + status);
            completed?.Invoke(null, new LicenseCheckCompletedEventargs(status));
        }

        private static LicenceStatus UpdateFromWeb(int customerNumber)
        {
            string fileName = customerNumber.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(SystemLicenseFilename());
            string url = Constants.WebAddressLicense + fileName;
            string localFile = Path.Combine(GetZenneliaLicenseTempPath(), fileName);
            DownloadFunctions.FileDownload(url, localFile, true, true);
            if (!File.Exists(localFile) || new FileInfo(localFile).Length == 0)
            {
                return LicenceStatus.LicenceOnWebNotFound;
            }

            LicenceStatus status = UpdateAndInstallSystemLicense(localFile, url);
            Files.DeleteFile(localFile);
            return status;
        }

        /// <summary>
        /// Installs the licence shared by the licence server of the local network
        /// (\\server\Zennelia\, like the system licence folder there).
        /// </summary>
        public static bool InstallFromLocalLicenceServer()
        {
            string server = Zennelia.Licensing.Common.Connection.GetLocalServerAddress();
            if (string.IsNullOrEmpty(server))
            {
                return false;
            }

            string file = @"\\" + server + @"\" + LocalLicenceServerShare + @"\" + Path.GetFileName(SystemLicenseFilename());
            return InstallFoundLicense(file, server);
        }

        /// <summary>
        /// Installs the licence file lying on the root of the installation stick.
        /// </summary>
        public static void CheckStickForLicense()
        {
            string drive = Helper.Common.GetRemovableDisk();
            if (string.IsNullOrEmpty(drive))
            {
                return;
            }

            InstallFoundLicense(Path.Combine(drive, Path.GetFileName(SystemLicenseFilename())), drive);
        }

        private static bool InstallFoundLicense(string file, string source)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return false;
                }

                LicenceStatus status = UpdateAndInstallSystemLicense(file, source);
                return status == LicenceStatus.OK || status == LicenceStatus.SameLicenceInstalled;
            }
            catch (Exception e)
            {
                Default.Warning(source + ": " + e.Message);
                return false;
            }
        }

        public static void StartLicenseManagement(IWin32Window owner)
        {
            try
            {
                Zennelia.Licensing.Common.Tools.StartLicenceManager(string.Empty);
            }
            catch (Exception e)
            {
                Default.Error(e);
                MessageBox.Show(owner, e.Message);
            }
        }

        /// <summary>
        /// Writes the system licence as text (customer, then one line per licensed program:
        /// key;name;version;purchase version;count) for programs that do not read the encrypted file.
        /// </summary>
        public static void WriteZenneliaLicenseToAscii()
        {
            LicenseData licence = ReadSystemLicense();
            if (licence == null)
            {
                return;
            }

            try
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine("ClientNumber=" + licence.ClientNumber);
                text.AppendLine("ClientName=" + licence.ClientName);
                text.AppendLine("IsDemo=" + licence.IsDemo);
                text.AppendLine("IsSSV=" + licence.IsSSV);
                text.AppendLine("ExpirationDateSsvUpdate=" + licence.ExpirationDateSsvUpdate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                foreach (LicenseItem item in licence.GetLicenses().OrderBy(c => c.Key))
                {
                    text.AppendLine(string.Join(";", item.Key, item.Name, item.Version, item.PurchaseVersion, item.CountLicenses));
                }

                Directory.CreateDirectory(GetZenneliaLicenseTempPath());
                File.WriteAllText(Path.Combine(GetZenneliaLicenseTempPath(), LicenseAsciiFileName), text.ToString(), Encoding.Default);
            }
            catch (Exception e)
            {
                Default.Warning("WriteZenneliaLicenseToAscii: " + e.Message);
            }
        }

        /// <summary>
        /// The system licence; null when it is missing or cannot be read.
        /// </summary>
        private static LicenseData ReadSystemLicense()
        {
            if (!ZenneliaSystemLicenseExists())
            {
                return null;
            }

            try
            {
                LicenseData licence = new LicenseData();
                licence.ReadFromCrypted(SystemLicenseFilename());
                return licence;
            }
            catch (Exception e)
            {
                Default.Warning("System licence not read: " + e.Message);
                return null;
            }
        }
    }
}
