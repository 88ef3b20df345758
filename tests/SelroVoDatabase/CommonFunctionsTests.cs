using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SelroVo.Database;
using Microsoft.Win32;
using Xunit;
using Zennelia.Tests.Database;

namespace Zennelia.Tests.SelroVoDatabase
{
    /// <summary>
    /// xUnit makes a new instance for every test, so the constructor and Dispose run around each
    /// test on its own.
    /// </summary>
    public class CommonFunctionsTests : IDisposable
    {
        /// <summary>
        /// A file connection on the local machine, with its database files in dir and the ".LITE"
        /// extension. The last argument is 0 here, where the server connections pass their port.
        /// </summary>
        private static ConnectionInfo Sqlite(string dir) =>
            new ConnectionInfo(SelroVo.Database.Constants.SQLiteProvider, "local", SelroVo.Database.Constants.LocalMachine, 0) { Path2Db = dir, DbFileExtension = ".LITE" };

        /// <summary>
        /// RootPath is written only when none exists. _root records that, so Dispose removes only a
        /// value this test added.
        /// </summary>
        public CommonFunctionsTests()
        {
            // Saving the list writes the machine's root folder into each connection.
            if (SelroVo.Settings.GetZenneliaRootPathLm() == null)
                _root = SelroVo.Registry.Functions.SetRegValue(RootKey, "RootPath", RegistryHive.LocalMachine, Path.GetTempPath());
        }

        public void Dispose()
        {
            // Each save leaves a copy in the shared cache folder; the next test starts without it.
            File.Delete(Path.Combine(SelroVo.IO.Directories.GetZenneliaCachePath(), "Connections.XML"));
            if (_root)
                using (var k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RootKey, true))
                    k.DeleteValue("RootPath");
        }

        private const string RootKey = @"Software\Valsatec + Beldevan GmbH\Globals\Directories";
        private readonly bool _root;

        // The database view's test: a file database is made, a server refuses a wrong password,
        // an unknown provider and a missing folder are reported.
        [Fact]
        public void UsabilityOfOneDatabase()
        {
            using (var lists = new DbLists())
            {
                var db = new DatabaseInfo("ZTDB", "ZTDB", "Test");
                // The SQLite file database in lists.Dir is reported usable.
                Assert.Equal(SelroVo.Database.Constants.EDatabaseCheck.Ok, CommonFunctions.CheckUsabilityForOneDatabase(Sqlite(lists.Dir), db));

                var reports = new List<TestResults>();
                // The password is wrong on purpose, so the login fails. The callback gets the
                // TestResults through e.UserState, and exactly one report is expected, for this
                // same connection.
                var fb = new ConnectionInfo(SelroVo.Database.Constants.FbProvider4, "fb", "127.0.0.1", 3050) { User = DbLists.User, Password = "wrong", UseAlias = true };
                Assert.Equal(SelroVo.Database.Constants.EDatabaseCheck.CheckUsableFailed,
                    CommonFunctions.CheckUsabilityForOneDatabase(fb, db, (s, e) => reports.Add((TestResults)e.UserState)));
                Assert.Same(fb, reports.Single().Connection);

                // The same connection with an unknown provider name fails earlier than the login,
                // when the provider is created.
                fb.Provider = "oracle";
                Assert.Equal(SelroVo.Database.Constants.EDatabaseCheck.ProviderCreateFailed, CommonFunctions.CheckUsabilityForOneDatabase(fb, db));
                // The "none" folder is never created, so the database file cannot be found.
                Assert.Equal(SelroVo.Database.Constants.EDatabaseCheck.FileNotFound, CommonFunctions.CheckUsabilityForOneDatabase(Sqlite(Path.Combine(lists.Dir, "none")), db));
            }
        }

        // After a download the index tables hold the version, which the version check reads back.
        [Fact]
        public void IndexTablesGiveVersionFromControl()
        {
            using (var lists = new DbLists())
            {
                var cn = Sqlite(lists.Dir);
                // DatabaseIndex 3 is the value that must come back from the control once the index
                // tables exist.
                var db = new DatabaseInfo("ZTDB", "ZTDB", "Test") { ConnectionGuid = cn.Guid, AlternateConnectionGuid = cn.Guid, DatabaseIndex = 3 };
                // The list is saved first so the control can find "ZTDB" by name. Before the index
                // tables are made, it answers -1.
                XmlFunctions.SaveConnectionsAndDatabasesToXml(new List<ConnectionInfo> { cn }, new List<DatabaseInfo> { db });
                Assert.Equal(-1, CommonFunctions.GetDatabaseIndexFromControl("ZTDB"));
                CommonFunctions.CreateIndexTables(cn, db);
                Assert.Equal(3, CommonFunctions.GetDatabaseIndexFromControl("ZTDB"));
            }
        }

        [Fact]
        public void LocalConnectionIsSetToAllDatabases()
        {
            using (var lists = new DbLists())
            {
                var server = new ConnectionInfo(SelroVo.Database.Constants.MariaProvider, "maria", "db.example", 3306) { UseAlias = true };
                var local = Sqlite(lists.Dir);
                // Both databases start on the server connection, so the test can show that they
                // are moved.
                var dbs = new[] { "FRILODATABASE", "ZTDB" }.Select(n => new DatabaseInfo(n, n, n) { ConnectionGuid = server.Guid }).ToList();
                XmlFunctions.SaveConnectionsAndDatabasesToXml(new List<ConnectionInfo> { server, local }, dbs);
                CommonFunctions.SetConnectionToAllDatabases(local.Guid);
                // The primary and the alternate connection both end up on the local connection.
                Assert.All(XmlFunctions.GetDatabaseList(), d => Assert.Equal((local.Guid, local.Guid), (d.ConnectionGuid, d.AlternateConnectionGuid)));
            }
        }
    }
}
