using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Zennelia.Tests.Database
{
    /// <summary>
    /// Writes a Connections.XML as 017 writes it, with one connection per database, each pointing at
    /// the local servers started by stubs/db-servers/start.sh; removes what it wrote on Dispose.
    /// User and temp folder come from the registry; where empty (first start) they are set for the test.
    /// </summary>
    internal sealed class DbLists : IDisposable
    {
        public const string User = "zennelia", Password = "zennelia";
        public static string UserList => Path.Combine(Zennelia.Environment.UserPathCU, "Connections.XML");
        /// <summary>
        /// A short unique folder per instance; its name is also the database name, so repeated runs
        /// never share a database.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "zt" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public readonly string Name;
        private const string DirectoriesKey = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
        private readonly StringBuilder _xml = new StringBuilder("<ConnectionsAndDatabases>");
        private readonly List<string> _setValues = new List<string>();

        public DbLists()
        {
            Directory.CreateDirectory(Dir);
            // For example, a folder zt1a2b3c4d gives the dbName zt1a2b3c4d and, for Firebird, the
            // file /tmp/zt1a2b3c4d.fdb that Dispose deletes.
            Name = Path.GetFileName(Dir);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DirectoriesKey))
            {
                foreach (string value in new[] { "UserPath", "TmpPath" })
                {
                    // Only missing or empty values are set, and only those are recorded, so
                    // Dispose removes just what this instance added.
                    if (string.IsNullOrEmpty(key.GetValue(value) as string))
                    {
                        key.SetValue(value, Path.Combine(Dir, value));
                        _setValues.Add(value);
                    }
                }
            }
            Directory.CreateDirectory(Zennelia.Environment.UserPathCU);
            Directory.CreateDirectory(Zennelia.Environment.TmpPath);
        }

        /// <summary>Adds a database with internal name <paramref name="internalName"/> for the provider.</summary>
        public DbLists Add(string internalName, string provider)
        {
            // Defaults for file databases: no server or port, the file lies in Dir with .db; the
            // server providers override them, sqlce only the extension.
            string server = "", path = Dir, ext = ".db";
            int port = 0;
            switch (provider)
            {
                case "mariadb": server = "127.0.0.1"; port = 3306; path = ""; ext = ""; break;
                // The Firebird server writes the file itself: /tmp is open to its user.
                case "firebird4": server = "127.0.0.1"; port = 3050; path = "/tmp"; ext = ".fdb"; break;
                case "mssql": server = "127.0.0.1"; port = 1433; path = ""; ext = ""; break;
                case "sqlce": ext = ".sdf"; break;
            }
            string guid = Guid.NewGuid().ToString();
            // The list holds the password only in encrypted form, as passwordCoded.
            string pw = new Zennelia.Security.Encrypter().Encrypt(Password);
            _xml.Append($"<connection><GUID>{guid}</GUID><serverName>{server}</serverName><publicName>{provider}</publicName>" +
                        $"<serviceName/><serverPort>{port}</serverPort><user>{User}</user><passwordCoded>{pw}</passwordCoded>" +
                        $"<path2DB>{path}</path2DB><dbFileExtension>{ext}</dbFileExtension><useAlias>0</useAlias><provider>{provider}</provider></connection>");
            // Both the connection and the alternate connection refer, by GUID, to the connection
            // written just above.
            _xml.Append($"<database><dbName>{Name}</dbName><dbAliasName/><dbInternalName>{internalName}</dbInternalName>" +
                        $"<dbConnection>{guid}</dbConnection><dbAlternateConnection>{guid}</dbAlternateConnection></database>");
            return this;
        }

        public DbLists Save(string file = null)
        {
            file = file ?? UserList;
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            // The root element is closed only in the written text, so Add may follow Save and a
            // later Save writes the whole list.
            File.WriteAllText(file, _xml + "</ConnectionsAndDatabases>");
            return this;
        }

        public void Dispose()
        {
            File.Delete(UserList);
            File.Delete(Path.Combine(Zennelia.Environment.UserPathCU, "serverList.XML"));
            File.Delete("/tmp/" + Name + ".fdb");
            Directory.Delete(Dir, true);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DirectoriesKey))
                _setValues.ForEach(value => key.DeleteValue(value));
        }
    }
}
