/*
 * Reads an XML server list and builds a database provider for one of its entries, so callers can
 * learn which database to connect to. The constructor fixes the folder that holds the list. Check
 * walks the entries under the Serverliste root. For each entry, InitProv picks the host, port,
 * file, alias and provider type for the requested database kind, InitDbName can swap in another
 * database name, and RalvizoProviderFactory.Create builds a provider that is kept in
 * _selectedProvider and exposed through SelectedProvider. ServerEntry does every element lookup by
 * case-insensitive name.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Xml;

namespace JALDERO.DB.Interface
{
    /// <summary>
    /// This helper class is responsible to read the serverlist-file
    /// in order to decide which database to connect to
    /// </summary>
    public class FLServerList : IDisposable
    {
        private const string ServerListFilename = "serverList.XML";
        private readonly string _serverListPath;
        /// <summary>
        /// Reset to null at the start of each Check and overwritten for every entry that builds a
        /// provider, so after a false result it can still hold the provider of the last entry
        /// tried.
        /// </summary>
        private IRalvizoProvider _selectedProvider;

        /// <summary>
        /// CTOR
        /// </summary>
        public FLServerList(bool admin)
        {
            // Admin lists live in a fixed subfolder of the machine-wide common application data
            // folder, others in FLSettings.UserPath. Only the folder is stored; ServerListPath and
            // Check append the file name.
            _serverListPath = admin ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zennelia2010") : FLSettings.UserPath();
        }

        public void Dispose()
        {
        }

        internal string ServerListPath
        {
            get { return Path.Combine(_serverListPath, ServerListFilename); }
        }

        public bool Exists()
        {
            return File.Exists(ServerListPath);
        }

        /// <summary>
        /// Does nothing when newDbName is empty. With an alias the whole alias is replaced;
        /// otherwise only the file name changes and the configured folder and extension are kept,
        /// e.g. C:\data\proj.FFD with newDbName other becomes C:\data\other.FFD.
        /// </summary>
        private void InitDbName(string newDbName, bool useAlias, ref string dbName, ref string dbAlias)
        {
            if (!string.IsNullOrEmpty(newDbName))
            {
                string path = Path.GetDirectoryName(dbName) ?? "";
                string extension = Path.GetExtension(dbName);

                if (useAlias)
                    dbAlias = newDbName;
                else
                    dbName = Path.Combine(path, newDbName + extension);
            }
        }

        /// <summary>
        /// start reading the serverlist file and try to connect to the appropriate database(index entry)
        /// </summary>
        /// <returns>boolean , true is founded</returns>
        public bool Check(int serverIndex, RalvizoProviderFactory.DbType type, string newDbName)
        {
            string path = Path.Combine(_serverListPath, ServerListFilename);
            _selectedProvider = null;
            if (File.Exists(path))
            {
                using (var reader = new StreamReader(path))
                {
                    var d = new XmlDocument();
                    d.Load(reader);
                    if (d.DocumentElement != null)
                    {
                        // The absolute path matches only when the document element itself is named
                        // Serverliste; its child nodes are the server entries.
                        XmlNodeList docList = d.DocumentElement.SelectNodes("/Serverliste");

                        XmlNode xmlNode = docList != null && docList.Count > 0 ? docList[0] : null;
                        if (xmlNode != null)
                        {
                            foreach (XmlNode n in xmlNode.ChildNodes)
                            {
                                string publicName = ServerEntry(n, "ServerPublicName", "");
                                int port = 0;
                                string servername = "";
                                string serviceName = "";
                                string dbName = "";
                                string dbAlias = "";
                                string provType = "";
                                bool useAlias = false;


                                InitProv(type, ref port, n, ref servername, ref serviceName, ref dbName, ref dbAlias, ref provType, ref useAlias);

                                string loginUser = ServerEntry(n, "User", "");
                                string loginPassword = "";
                                string crypted = ServerEntry(n, "PWCR", "");

                                // These conversions sit outside the try, so non-numeric text
                                // throws a FormatException out of Check. A missing orderIndex
                                // counts as index 0.
                                int serverIndexRead = Convert.ToInt32(ServerEntry(n, "orderIndex", "0"));
                                int readMode = Convert.ToInt32(ServerEntry(n, "dbmode", "0"));
                                string projectFolderPath = ServerEntry(n, "projectFolderPath", "");
                                int syncServerPort = Convert.ToInt32(ServerEntry(n, "syncserverport", "0"));
                                // Only the value 2 turns this on; 0 or 1 leave it false.
                                bool checkFoldersToServer = Convert.ToInt32(ServerEntry(n, "checkFoldersToServer", "0")) == 2;

                                InitDbName(newDbName, useAlias, ref dbName, ref dbAlias);

                                try
                                {
                                    var enc = new Zennelia.Security.Encrypter();
                                    if (!string.IsNullOrEmpty(crypted))
                                    {
                                        loginPassword = enc.Decrypt(crypted);
                                    }


                                    IRalvizoProvider provider = RalvizoProviderFactory.Create(useAlias ? dbAlias : dbName, servername, provType, loginUser, loginPassword, useAlias, port);

                                    provider.FolderPath = projectFolderPath;
                                    provider.ServiceName = serviceName;
                                    // Stored before the index test, so a non-matching entry still
                                    // becomes the selected provider until a later entry replaces
                                    // it.
                                    _selectedProvider = provider;
                                    provider.ServerPublicName = publicName;
                                    provider.DbMode = readMode;
                                    provider.SyncPort = syncServerPort;
                                    provider.CheckFoldersToServer = checkFoldersToServer;
                                    if (serverIndex == -1 || serverIndexRead == serverIndex)
                                        return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the connection fields for one entry by database kind; for any other kind the
        /// values stay empty, zero or false as Check set them. Each alias defaults to the path read
        /// just before it, so an entry without an alias element uses its path.
        /// </summary>
        private void InitProv(RalvizoProviderFactory.DbType type, ref int port, XmlNode n, ref string servername, ref string serviceName, ref string dbName, ref string dbAlias, ref string provType, ref bool useAlias)
        {
            switch (type)
            {
                case RalvizoProviderFactory.DbType.ProjectDb:
                    port = Convert.ToInt32(ServerEntry(n, "serverPort", "0"));
                    servername = ServerEntry(n, "ServerName", "");
                    serviceName = ServerEntry(n, "serviceName", "");
                    dbName = ServerEntry(n, "projectFile", "");
                    dbAlias = ServerEntry(n, "projectAlias", dbName);
                    provType = ServerEntry(n, "provider", "");
                    useAlias = Convert.ToInt32(ServerEntry(n, "projectUseAlias", "0")) != 0;
                    break;
                case RalvizoProviderFactory.DbType.CrossSectionDb:
                    // Status 2 means the database is on the entry's server and addressed by alias;
                    // any other value uses localhost and the file path.
                    int crossDBstatus = Convert.ToInt32(ServerEntry(n, "crossDBStatus", "0"));
                    int dbPort = Convert.ToInt32(ServerEntry(n, "serverPort", "0"));
                    // Port falls back in two steps: crossDBPort, else serverPort, else 0. With
                    // serverPort 3050 and no crossDBPort the result is 3050.
                    port = Convert.ToInt32(ServerEntry(n, "crossDBPort", dbPort.ToString(CultureInfo.InvariantCulture)));
                    servername = crossDBstatus == 2 ? ServerEntry(n, "ServerName", "") : "localhost";
                    serviceName = ServerEntry(n, "serviceName", ""); // serviceName is real SDB service name of crossdb
                    dbName = ServerEntry(n, "crossDBpath", "");
                    dbAlias = ServerEntry(n, "crossDBAlias", dbName);
                    string provider = ServerEntry(n, "provider", "");
                    provType = ServerEntry(n, "crossDBprovider", provider);
                    useAlias = crossDBstatus == 2;
                    break;
                case RalvizoProviderFactory.DbType.UserCrossSectionDb:
                    // Defaults to 1, so without the element the user database is local and opened
                    // by path; unlike the cross-section case its port has no serverPort fallback.
                    int userCrossDBstatus = Convert.ToInt32(ServerEntry(n, "userCrossDBStatus", "1"));
                    port = Convert.ToInt32(ServerEntry(n, "userCrossDBPort", "0"));
                    servername = userCrossDBstatus == 2 ? ServerEntry(n, "ServerName", "") : "localhost";
                    serviceName = ServerEntry(n, "serviceName", ""); // serviceName is real SDB service name of crossdb
                    dbName = ServerEntry(n, "usercrossDBpath", "");
                    dbAlias = ServerEntry(n, "usercrossDBAlias", dbName);
                    string provider2 = ServerEntry(n, "provider", "");
                    string crossDBprovider = ServerEntry(n, "crossDBprovider", provider2);
                    // Three-step fallback: userCrossDBprovider, then crossDBprovider, then the
                    // general provider.
                    provType = ServerEntry(n, "userCrossDBprovider", crossDBprovider);
                    useAlias = userCrossDBstatus == 2;
                    break;
                default:
                    return;
            }
        }

        public IRalvizoProvider SelectedProvider
        {
            get { return _selectedProvider; }
        }

        public int NumberOfServers
        {
            get { return 0; }
        }

        private string ServerEntry(XmlNode n, string name, string deflt)
        {
            try
            {
                // The child's element name is folded to lower case with translate and compared
                // with the lower-cased key, so the key ServerName matches both SERVERNAME and
                // servername. Only ASCII A to Z are folded.
                string xpath = "*[translate(name(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')='" + name.ToLower(CultureInfo.InvariantCulture) + "']";
                XmlNodeList docList = n.SelectNodes(xpath);

                // When several children match, the first one's text wins. A present but empty
                // element returns "" rather than the default.
                if (docList != null && docList.Count > 0)
                    return docList[0].InnerText;
            }
            catch (Exception e)
            {
                throw new FLInterfaceException("Error reading server list -> Entry:" + name + " Details:" + e.InnerException, e);
            }
            return deflt;
        }
    }
}
