using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Zennelia.Security
{
    /// <summary>
    /// The customer licence (system licence file): an XML document, encrypted with an AES key blob
    /// (int32 length + key, int32 length + IV). Dates not set are DateTime.MinValue.
    /// </summary>
    public class LicenseData
    {
        /// <summary>
        /// Length of a temporary unlock; it is counted from the moment UnlockLicence is called.
        /// </summary>
        private const int UnlockDays = 10;
        /// <summary>
        /// Both windows are counted from WebLicenceErrorDate: the first hour is the tolerance, and
        /// the first four days are the offline window.
        /// </summary>
        private const int WebLicenceOfflineDays = 4;
        private static readonly TimeSpan WebLicenceTolerance = TimeSpan.FromHours(1);

        /// <summary>
        /// Only the Instance getter sets this, so a licence file written later in the same process
        /// is not re-read through Instance.
        /// </summary>
        private static LicenseData _instance;
        private readonly List<LicenseItem> _licenses = new List<LicenseItem>();

        /// <summary>
        /// The system licence file (AllUsersProfile\Zennelia).
        /// </summary>
        public static string SystemLicenseFile => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Zennelia", "ZenneliaLicense.lic");

        /// <summary>
        /// The system licence, read once; empty (no customer, no licences) when it cannot be read.
        /// </summary>
        public static LicenseData Instance
        {
            get
            {
                if (_instance == null)
                {
                    var data = new LicenseData();
                    try
                    {
                        data.ReadFromCrypted(SystemLicenseFile);
                    }
                    catch (Exception)
                    {
                        // Any failure (missing file, wrong key, bad XML, bad value) gives a fresh
                        // empty licence rather than one that ReadFromXml half-filled before it
                        // threw.
                        data = new LicenseData();
                    }
                    _instance = data;
                }
                return _instance;
            }
        }

        public int ClientNumber { get; set; }

        public string ClientName { get; set; } = "";

        public bool IsDemo { get; set; }

        public bool IsSSV { get; private set; }

        public DateTime ExpirationDateSsvUpdate { get; private set; }

        public DateTime LastUpdateDate { get; private set; }

        public NewLicenseMethod NewLicenseMethod { get; private set; }

        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public List<LicenceProgramListItem> SingleLicensedPrograms { get; set; } = new List<LicenceProgramListItem>();

        public List<LicenceProgramListItem> DongleLicensedPrograms { get; set; } = new List<LicenceProgramListItem>();

        /// <summary>
        /// End of a temporary unlock of the licence.
        /// </summary>
        public DateTime UnlockDateTo { get; private set; }

        /// <summary>
        /// First failed contact with the licence server; starts the offline window.
        /// </summary>
        public DateTime WebLicenceErrorDate { get; private set; }

        /// <summary>
        /// End of a temporary activation of the licence.
        /// </summary>
        public DateTime ActivationDate { get; private set; }

        public IEnumerable<LicenseItem> GetLicenses()
        {
            return _licenses;
        }

        /// <summary>
        /// The key blob of the licence file.
        /// </summary>
        public byte[] GetKey()
        {
            // Reading always uses this blob; WriteToCrypted takes its key as a parameter, so the
            // two must match for the file to read back.
            return Properties.Resources.Zennelia_Bin;
        }

        /// <summary>
        /// Licensed for the network (web or local licence server): listed with at least one licence.
        /// </summary>
        public bool IsWebLicensed(int prgKey)
        {
            // A listed key with CountLicenses 0 counts as not licensed.
            return _licenses.Any(c => c.Key == prgKey && c.CountLicenses > 0);
        }

        public bool IsSingleLicensed(int prgKey)
        {
            // Any item listing the program counts, whatever its identifiers.
            return SingleLicensedPrograms.Any(c => c.Programs.Any(p => p.PrgKey == prgKey));
        }

        public bool IsDongleLicensed(int prgKey)
        {
            return DongleLicensedPrograms.Any(c => c.Programs.Any(p => p.PrgKey == prgKey));
        }

        public void ReadFromCrypted(string path)
        {
            var document = new XmlDocument();
            // With a wrong key or a damaged file this throws, either while decrypting or in
            // LoadXml.
            document.LoadXml(Encoding.UTF8.GetString(Transform(File.ReadAllBytes(path), GetKey(), false)));
            ReadFromXml(document);
        }

        /// <summary>
        /// Files of the licence tool have the same format as the system licence.
        /// </summary>
        public void ReadFromCryptedLegacy(string path)
        {
            ReadFromCrypted(path);
        }

        public void WriteToCrypted(string path, byte[] key)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                // A bare file name has no directory part and is written to the current directory.
                Directory.CreateDirectory(directory);
            }
            // Only a key equal to GetKey() gives a file that ReadFromCrypted and Instance can
            // read.
            File.WriteAllBytes(path, Transform(Encoding.UTF8.GetBytes(CreateXmlDocument().OuterXml), key, true));
        }

        public XmlDocument CreateXmlDocument()
        {
            // Element names must match the ones ReadFromXml reads. Dates are written as round-trip
            // "o" text so that ToDate restores their Kind.
            var root = new XElement("License",
                new XElement("ClientNumber", ClientNumber),
                new XElement("ClientName", ClientName ?? ""),
                new XElement("IsDemo", IsDemo),
                new XElement("IsSSV", IsSSV),
                new XElement("ExpirationDateSsvUpdate", ToText(ExpirationDateSsvUpdate)),
                new XElement("LastUpdateDate", ToText(LastUpdateDate)),
                new XElement("NewLicenseMethod", NewLicenseMethod),
                new XElement("UnlockDateTo", ToText(UnlockDateTo)),
                new XElement("WebLicenceErrorDate", ToText(WebLicenceErrorDate)),
                new XElement("ActivationDate", ToText(ActivationDate)),
                new XElement("Licenses", _licenses.Select(c => new XElement("License",
                    new XAttribute("Key", c.Key), new XAttribute("Name", c.Name ?? ""), new XAttribute("Description", c.Description ?? ""),
                    new XAttribute("Version", c.Version ?? ""), new XAttribute("PurchaseVersion", c.PurchaseVersion ?? ""),
                    new XAttribute("CountLicenses", c.CountLicenses)))),
                new XElement("Settings", Settings.Select(c => new XElement("Setting", new XAttribute("Key", c.Key), new XAttribute("Value", c.Value ?? "")))),
                ToXml("SingleLicensedPrograms", SingleLicensedPrograms),
                ToXml("DongleLicensedPrograms", DongleLicensedPrograms));
            var document = new XmlDocument();
            // Built with LINQ to XML, then parsed again to return an XmlDocument.
            document.LoadXml(root.ToString());
            return document;
        }

        /// <summary>
        /// Replaces the whole state with the document's.
        /// </summary>
        public void ReadFromXml(XmlDocument doc)
        {
            var root = XElement.Parse(doc.OuterXml);
            // Missing elements fall back to defaults; a present but malformed number or bool
            // throws on the cast.
            ClientNumber = (int?)root.Element("ClientNumber") ?? 0;
            ClientName = (string)root.Element("ClientName") ?? "";
            IsDemo = (bool?)root.Element("IsDemo") ?? false;
            IsSSV = (bool?)root.Element("IsSSV") ?? false;
            ExpirationDateSsvUpdate = ToDate(root.Element("ExpirationDateSsvUpdate"));
            LastUpdateDate = ToDate(root.Element("LastUpdateDate"));
            NewLicenseMethod method;
            // A missing or unknown name gives Version114. Numeric text also parses, e.g. "3" gives
            // OnlineLicense.
            NewLicenseMethod = Enum.TryParse((string)root.Element("NewLicenseMethod"), out method) ? method : NewLicenseMethod.Version114;
            UnlockDateTo = ToDate(root.Element("UnlockDateTo"));
            WebLicenceErrorDate = ToDate(root.Element("WebLicenceErrorDate"));
            ActivationDate = ToDate(root.Element("ActivationDate"));
            _licenses.Clear();
            // An entry without a Key attribute throws partway through, leaving this object only
            // partly replaced.
            _licenses.AddRange(Children(root, "Licenses").Select(c => new LicenseItem
            {
                Key = (int)c.Attribute("Key"),
                Name = (string)c.Attribute("Name") ?? "",
                Description = (string)c.Attribute("Description") ?? "",
                Version = (string)c.Attribute("Version") ?? "",
                PurchaseVersion = (string)c.Attribute("PurchaseVersion") ?? "",
                CountLicenses = (int?)c.Attribute("CountLicenses") ?? 0
            }));
            Settings.Clear();
            foreach (var setting in Children(root, "Settings"))
            {
                // For duplicate keys the later setting wins. A setting without a Key throws,
                // because the dictionary key would be null.
                Settings[(string)setting.Attribute("Key")] = (string)setting.Attribute("Value") ?? "";
            }
            // New list instances replace the old ones, so callers holding the old lists keep the
            // previous content.
            SingleLicensedPrograms = FromXml(root, "SingleLicensedPrograms");
            DongleLicensedPrograms = FromXml(root, "DongleLicensedPrograms");
        }

        public void SetLastUpdateDate(DateTime date)
        {
            LastUpdateDate = date;
        }

        /// <summary>
        /// Unlocks the licence for ten days from now.
        /// </summary>
        public void UnlockLicence()
        {
            // Local time, matching the DateTime.Now comparison in IsUnlockDateToValid.
            UnlockDateTo = DateTime.Now.AddDays(UnlockDays);
        }

        public bool IsUnlockDateToValid()
        {
            return UnlockDateTo != DateTime.MinValue && DateTime.Now < UnlockDateTo;
        }

        public void ResetUnlockDateTo()
        {
            UnlockDateTo = DateTime.MinValue;
        }

        public void SetWebLicenceErrorDate(DateTime date)
        {
            WebLicenceErrorDate = date;
        }

        /// <summary>
        /// Returns whether a date was set.
        /// </summary>
        public bool ResetWebLicenceErrorDate()
        {
            // Tells the caller whether anything changed.
            if (WebLicenceErrorDate == DateTime.MinValue)
            {
                return false;
            }
            WebLicenceErrorDate = DateTime.MinValue;
            return true;
        }

        /// <summary>
        /// True inside the offline window of four days after the first failure.
        /// </summary>
        public bool IsWebLicenceErrorDataValid()
        {
            // Example: a first failure on day 1 at 10:00 stays valid until day 5 at 10:00,
            // exclusive.
            return IsWithin(WebLicenceErrorDate, TimeSpan.FromDays(WebLicenceOfflineDays));
        }

        /// <summary>
        /// True in the first hour after the first failure (no message shown yet).
        /// </summary>
        public bool IsWebLicenceInTolerance()
        {
            return IsWithin(WebLicenceErrorDate, WebLicenceTolerance);
        }

        public void SetActivationDate(DateTime date)
        {
            ActivationDate = date;
        }

        public bool IsActivationDateValid()
        {
            return ActivationDate != DateTime.MinValue && DateTime.Now < ActivationDate;
        }

        public void ResetActivationDate()
        {
            ActivationDate = DateTime.MinValue;
        }

        private static bool IsWithin(DateTime start, TimeSpan length)
        {
            var now = DateTime.Now;
            // MinValue means no failure. A start later than now, for example after the clock was
            // set back, falls outside the window.
            return start != DateTime.MinValue && start <= now && now < start + length;
        }

        private static string ToText(DateTime date)
        {
            // The "o" format keeps ticks and Kind, so the value round-trips through ToDate.
            return date.ToString("o", CultureInfo.InvariantCulture);
        }

        private static DateTime ToDate(XElement element)
        {
            DateTime date;
            // A missing element or unparseable text reads as MinValue, the same as "not set".
            return element != null && DateTime.TryParse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? date : DateTime.MinValue;
        }

        private static IEnumerable<XElement> Children(XElement root, string name)
        {
            // A missing container element reads as no children.
            return root.Element(name)?.Elements() ?? Enumerable.Empty<XElement>();
        }

        private static XElement ToXml(string name, IEnumerable<LicenceProgramListItem> items)
        {
            // A null list is written as an empty element.
            return new XElement(name, (items ?? Enumerable.Empty<LicenceProgramListItem>()).Select(c => new XElement("Item",
                c.Identfiers.Select(i => new XElement("Identifier", i)),
                c.Programs.Select(p => new XElement("Program", new XAttribute("PrgKey", p.PrgKey))))));
        }

        private static List<LicenceProgramListItem> FromXml(XElement root, string name)
        {
            return Children(root, name).Select(c => new LicenceProgramListItem
            {
                Identfiers = c.Elements("Identifier").Select(i => i.Value).ToList(),
                Programs = c.Elements("Program").Select(p => new LicenceProgramItem((int)p.Attribute("PrgKey"))).ToList()
            }).ToList();
        }

        private static byte[] Transform(byte[] data, byte[] keyBlob, bool encrypt)
        {
            using (var algorithm = new RijndaelManaged())
            {
                using (var reader = new BinaryReader(new MemoryStream(keyBlob)))
                {
                    // Blob layout is an int32 length followed by the key bytes, then an int32
                    // length followed by the IV. The sizes must suit AES (key 16, 24 or 32 bytes;
                    // IV 16 bytes), or the setter throws.
                    algorithm.Key = reader.ReadBytes(reader.ReadInt32());
                    algorithm.IV = reader.ReadBytes(reader.ReadInt32());
                }
                using (var transform = encrypt ? algorithm.CreateEncryptor() : algorithm.CreateDecryptor())
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        // Closing the CryptoStream writes the final padded block, so ToArray must
                        // come after this using ends.
                        cryptoStream.Write(data, 0, data.Length);
                    }
                    return memoryStream.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// A licensed program or option of the licence file. Versions are written "year/revision".
    /// </summary>
    public class LicenseItem
    {
        public int Key { get; internal set; }

        public string Name { get; internal set; }

        public string Description { get; internal set; }

        /// <summary>
        /// The newest version the licence runs.
        /// </summary>
        public string Version { get; internal set; }

        public string PurchaseVersion { get; internal set; }

        /// <summary>
        /// Network licence count; 0 means not licensed for the network (see IsWebLicensed).
        /// </summary>
        public int CountLicenses { get; internal set; }
    }

    /// <summary>
    /// Programs registered for single workplaces or dongles, by their hash identifiers.
    /// </summary>
    public class LicenceProgramListItem
    {
        public List<string> Identfiers { get; set; } = new List<string>();

        public List<LicenceProgramItem> Programs { get; set; } = new List<LicenceProgramItem>();
    }

    public class LicenceProgramItem
    {
        public LicenceProgramItem(int prgKey)
        {
            PrgKey = prgKey;
        }

        public int PrgKey { get; }
    }
}
