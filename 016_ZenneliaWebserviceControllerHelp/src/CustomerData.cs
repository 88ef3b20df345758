/*
 * Gathers support details about the customer and the machine: license fields from LicenseData,
 * database settings from the registry or a Connections.xml file, licensed programs from
 * ProgramList, and OS, graphics, antivirus and printer data through WMI and the Windows registry.
 * All members are static and stateless apart from a read-only label table. GetProvider and
 * GetServerName first look in the XML file through GetServerlistItem and fall back to registry
 * server values. GetAdditionalCustomerInfo calls the separate machine probes and packs their
 * results into one object, and most probes turn exceptions into a fixed placeholder or an empty
 * string.
 */
using Zennelia.Common;
using Zennelia.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml.Linq;
using Environment = Zennelia.Environment;
using Registry = Zennelia.Common.Registry;

namespace Zennelia.Webservice.Controller.Helper
{
    public class CustomerData
    {
        /// <summary>
        /// Maps the stored UseOpenGlHwA setting to a German display label; any value outside 0 to 2
        /// is handled by the fallback in GetHwAcceleration.
        /// </summary>
        private static readonly Dictionary<int, string> _hardwareAccelerationMapping = new Dictionary<int, string>()
        {
            { 1 ,"Aktiviert" },
            { 2 ,"Aktiviert(OpenGL 3.3)" },
            { 0, "Deaktiviert" }
        };

        public static int GetCustomerNumber()
        {
            return LicenseData.Instance.ClientNumber;
        }

        public static string GetCustomerName()
        {
            return LicenseData.Instance.ClientName;
        }

        public static bool IsDemoUser()
        {
            return LicenseData.Instance.IsDemo;
        }

        /// <summary>
        /// Only builds the path under the current user's folder; callers check File.Exists
        /// themselves.
        /// </summary>
        private static string GetServerList()
        {
            return Path.Combine(Registry.UserPathCU, "Connections.xml");
        }

        [SuppressMessage("Style", "IDE0045:If-Anweisung vereinfachen", Justification = "<Ausstehend>")]
        public static string GetDataAdministration()
        {
            string administration = "";

            // When Connections.xml exists the result is always "SQL", whatever DBStatus holds.
            // Without the file, DBStatus 1, 2 and 3 map to PRO, RALVIZO and SQL, and any other value
            // gives an empty string.
            if (!File.Exists(GetServerList()))
            {
                int dbStatus = Registry.GetSettings("DBStatus", 0);

                if (dbStatus == 1)
                    administration = "PRO";
                else if (dbStatus == 2)
                    administration = "RALVIZO";
                else if (dbStatus == 3)
                    administration = "SQL";
            }
            else
                administration = "SQL";

            return administration;
        }

        public static string GetHwAcceleration()
        {
            // The second argument is 1, the same key the fallback below uses.
            var hwSetting = Registry.GetSettings("UseOpenGlHwA", 1);

            if (_hardwareAccelerationMapping.TryGetValue(hwSetting, out string settingString))
                return settingString;

            // An unmapped setting such as 5 gets the label for key 1 rather than throwing.
            return _hardwareAccelerationMapping[1];
        }

        private static string GetServerlistItem(string key)
        {
            // The file is loaded again on every call, so each lookup reads the current contents. A
            // malformed file makes XDocument.Load throw, and nothing here catches it.
            if (File.Exists(GetServerList()))
            {
                XDocument doc = XDocument.Load(GetServerList());

                // Finds the database entry whose dbName is ZenneliaDB, then follows its
                // dbConnection GUID to the matching connection element. Only the first match of
                // each is used, and any missing link along the chain yields an empty string.
                var zenneliaDatabaseElement = doc.Descendants("ConnectionsAndDatabases").Descendants("database").Elements()
                                        .FirstOrDefault(c => c.Name == "dbName" && c.Value == "ZenneliaDB");

                // Parent is the database element, so dbConnection is a sibling of the dbName
                // element that matched.
                var dbConnection = zenneliaDatabaseElement?.Parent?.Element("dbConnection");

                if(dbConnection != null)
                {
                    var connectionGuid = dbConnection.Value;
                    var connectionElement = doc.Descendants("ConnectionsAndDatabases").Descendants("connection").Elements()
                                        .FirstOrDefault(c => c.Name == "GUID" && c.Value == connectionGuid);

                    var elementResultParent = connectionElement?.Parent;

                    // The key is an element name inside the connection, such as provider or
                    // serverName, and is matched exactly.
                    var elementResult = elementResultParent?.Element(key);

                    if (elementResult != null)
                        return elementResult.Value;

                }

            }
            return "";
        }

        public static string GetProvider()
        {
            var provider = GetServerlistItem("provider");

            // An empty string counts as missing, so an entry that exists in the XML but holds an
            // empty value still falls back to the registry.
            if(string.IsNullOrEmpty(provider))
                provider = Registry.GetServerValue("Provider", "").ToString();

            return provider;
        }

        public static string GetServerName()
        {
            var provider = GetServerlistItem("serverName");

            // Same XML-first, registry-second order as GetProvider, using the serverName element
            // and the ServerName value.
            if (string.IsNullOrEmpty(provider))
                provider = Registry.GetServerValue("ServerName", "").ToString();

            return provider;
        }

        [SuppressMessage("Style", "IDE0054:Compound Zuweisung verwenden", Justification = "<Ausstehend>")]
        public static List<ProgramData> GetProgrammsData(List<string> entries)
        {
            var programmsData = new List<ProgramData>();

            programmsData.AddRange(GetCommonSupportEntries(entries));

            foreach (var programm in ProgramList.Instance.Programms.OrderBy(c => c.Value.Name))
            {
                if (programm.Value.IsLicensed)
                {
                    var programmData = new ProgramData()
                    {
                        ProgramKey = programm.Key,
                        ProgramName = programm.Value.Name,
                        ProgramVersion = programm.Value.Version
                    };

                    programmsData.Add(programmData);
                }
            }
            return programmsData;
        }

        public static string GetReleaseVersion()
        {
            return Environment.CreateInfo.VersionWithPatch;
        }

        public static string GetReleaseVersionDate()
        {
            // ToShortDateString formats the date with the current culture, so the text differs
            // between locales.
            return Environment.CreateInfo.ReleaseDateTime.ToShortDateString();
        }

        private static List<ProgramData> GetCommonSupportEntries(IEnumerable<string> entries)
        {
            List<ProgramData> commonList = new List<ProgramData>();

            // A key of -1 and an empty version mark these as free-text entries rather than real
            // programs.
            foreach (string entry in entries)
                commonList.Add(new ProgramData() { ProgramKey = -1, ProgramName = entry, ProgramVersion = "" });

            return commonList;
        }

        public static string GetProgramNameByProgramkey(int programkey)
        {
            // The key's text is the fallback, so an unknown key such as 42 returns "42".
            string programName = programkey.ToString();

            // SingleOrDefault throws if more than one entry has this key. With no match it returns
            // the default pair, whose Value is null, and the check below handles that.
            var programm = ProgramList.Instance.Programms.SingleOrDefault(c => c.Key == programkey);

            if (programm.Value != null && !string.IsNullOrEmpty(programm.Value.Name))
                programName = programm.Value.Name;

            return programName;
        }

        public static AdditionalCustomerInfo GetAdditionalCustomerInfo()
        {
            return new AdditionalCustomerInfo()
            {
                OperatingSystem = GetOperatingSystem(),
                Is64Bit = Is64BitOperationSystem(),
                VideoCard = GetVideoCards().Replace("; ", System.Environment.NewLine),
                Antivirus = GetAntivirus(),
                Printer = GetPrinter(),
                BasePath = Environment.BasePath,
                UserPath = Environment.UserPathCU,
                TmpPath = Environment.TmpPath
            };
        }

        private static string GetPrinter()
        {
            try
            {
                // A new PrinterSettings starts out on the system's default printer, so this is
                // that printer's name.
                return new PrinterSettings().PrinterName;
            }
            catch (Exception)
            {
                return "Nicht gefunden";
            }
        }

        public static string GetAntivirus()
        {
            // Queries the SecurityCenter2 WMI namespace of the local machine by name.
            string scopePath = "\\\\" + System.Environment.MachineName + "\\root\\SecurityCenter2";
            string antivirus = "Nicht gefunden";

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scopePath, "SELECT * FROM AntivirusProduct");
                ManagementObjectCollection products = searcher.Get();
                // The placeholder is cleared only after the query succeeds. "Nicht gefunden"
                // therefore remains only when the query throws, and a machine with no registered
                // products yields an empty string.
                antivirus = string.Empty;

                foreach (ManagementObject mo in products)
                {
                    // Joins the names with a comma, so two products give "A, B".
                    if (antivirus != string.Empty) antivirus += ", ";
                    antivirus += mo["displayName"]?.ToString();
                }
            }
            catch (Exception)
            {

            }

            return antivirus;
        }

        public static string GetOperatingSystem()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

                // Returns at the first Caption found, so with several OS objects only the first
                // one counts.
                foreach (ManagementBaseObject info in searcher.Get())
                {
                    if (info == null)
                        continue;

                    // Read once per OS object, before its properties are scanned.
                    string releaseId = GetReleaseId();

                    foreach (PropertyData data in info.Properties)
                    {
                        if (data == null)
                            continue;

                        if (data.Name == "Caption")
                        {
                            // Appends the release id after a space; when the id is empty the
                            // result ends in a trailing space.
                            return data.Value.ToString() + " " + releaseId;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return "";
        }

        private static string GetReleaseId()
        {
            try
            {
                // Registry.GetValue returns null when the key itself is missing; ToString then
                // throws, and the catch turns that into an empty string.
                return Microsoft.Win32.Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                    "ReleaseId",
                    ""
                ).ToString();
            }
            catch (Exception)
            {

            }

            return "";
        }

        public static bool Is64BitOperationSystem()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        public static string GetVideoCards()
        {
            List<string> videoCards = new List<string>();

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

                // Declared outside the loop, so a controller that lacks one of the two properties
                // keeps the previous controller's value for it.
                string description = "";
                string driverVersion = "";
                foreach (ManagementBaseObject info in searcher.Get())
                {
                    if (info == null)
                        continue;

                    foreach (PropertyData data in info.Properties)
                    {
                        if (GetValueFromProperty(data, "DriverVersion", out string value))
                            driverVersion = value;

                        if (GetValueFromProperty(data, "Description", out value))
                            description = value;
                    }

                    // Each controller becomes "description (driverVersion)", for example "Card X
                    // (1.2.3)".
                    videoCards.Add($"{description} ({driverVersion})");
                }
            }
            catch (Exception)
            {

            }

            // Entries are joined with "|"; if the query throws, the cards collected so far are
            // still returned.
            return string.Join("|", videoCards);
        }

        /// <summary>
        /// Returns true only for a non-null property whose name matches exactly and whose value is
        /// not null; in every other case value stays empty.
        /// </summary>
        private static bool GetValueFromProperty(PropertyData property, string name, out string value)
        {
            value = "";
            if (property == null || property.Value == null)
                return false;

            if (property.Name == name)
            {
                value = property.Value.ToString();
                return true;
            }

            return false;
        }
    }
}
