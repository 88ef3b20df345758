/*
 * Exercises RalvizoProviderFactory from the list files to a working provider. Most tests build
 * connection lists with a DbLists object in a using block. They let the parameterless Create or
 * GetDatabases pick the provider from those lists, then check what the provider does with a real
 * database. Other tests call Create with explicit name, server, provider, user, password and port,
 * and need MariaDB and Firebird servers at 127.0.0.1. Each failure the factory or a provider
 * reports is expected as FLInterfaceException. Databases made under the list's Name on MariaDB are
 * dropped in finally blocks.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JALDERO.DB.Base;
using JALDERO.DB.Interface;
using Xunit;
using DbType = JALDERO.DB.Interface.RalvizoProviderFactory.DbType;

namespace Zennelia.Tests.Database
{
    public class FactoryTests
    {
        // Per provider: the list names the database, the factory loads the
        // provider, FlDatabase creates it and its Control table, rows go in, change and go out.
        [Theory]
        [InlineData("sqlite")]
        [InlineData("mariadb")]
        [InlineData("firebird4")]
        [InlineData("sqlce")]
        public void ProviderFromListCreatesDatabaseAndKeepsControlVersion(string provider)
        {
            // Save writes a list whose only entry is FRILODATABASE, so the parameterless Create
            // below builds the provider named by this test case.
            using (var lists = new DbLists().Add("FRILODATABASE", provider).Save())
            {
                IRalvizoProvider prov = RalvizoProviderFactory.Create();
                try
                {
                    var db = new FlDatabase(prov);
                    prov.Upgrade();
                    // The row named DB starts at version 7. The asserts read it back through
                    // Control, so the write and the read are checked together.
                    DataRow row = db.GiveControlRow("DB", "test", 7);
                    Assert.Equal(7, db.Control.GetDBVersion());
                    row["Version"] = 8;
                    db.Control.UpdateRow(row);
                    Assert.Equal(8, db.Control.GetDBVersion());
                    // A count of one after UpdateRow shows the existing row changed and no second
                    // row was added.
                    Assert.Equal(1, db.Control.NumberOfRows());
                    // Only the SQL Server Compact provider gets this extra check.
                    if (prov is JALDERO.DB.IntfSQLCe.RalvizoProviderSqlCe compact)
                    {
                        // the provider's factory makes connections to the same database file
                        using (var conn = compact.NewFactory().CreateConnection())
                        {
                            // The factory's connection starts with a null connection string, so
                            // the provider's string is set before Open.
                            conn.ConnectionString = compact.ConnectionString;
                            conn.Open();
                        }
                    }
                    Assert.Equal("DB", db.Control.GetList().Rows[0]["Name"]);
                    // The filter Version = 8 only finds the row if the update above reached the
                    // table.
                    Assert.Equal("DB", prov.GetTableListSelect("Name FROM Control", "Version = 8", "ORDER BY Name", 1).Rows[0]["Name"]);
                    db.Control.RemoveRow(row);
                    // With its only row removed, GetDBVersion gives -1.
                    Assert.Equal(-1, db.Control.GetDBVersion());
                }
                finally
                {
                    // Only the mariadb case drops its database, named after the list's Name. It
                    // runs even when an assert above fails.
                    if (provider == "mariadb")
                        prov.ExecuteCommand("DROP DATABASE " + lists.Name);
                }
            }
        }

        // Without Connections.XML the old serverList.XML is read.
        [Fact]
        public void ServerListIsUsedWhenConnectionListIsMissing()
        {
            using (var lists = new DbLists())
            {
                string file = Path.Combine(lists.Dir, "p.db");
                // The single Server entry has orderIndex 0 and provider SQLite. Its projectFile is
                // the path DbName must equal below.
                File.WriteAllText(Path.Combine(Zennelia.Environment.UserPathCU, "serverList.XML"),
                    $"<Serverliste><Server><orderIndex>0</orderIndex><provider>SQLite</provider><projectFile>{file}</projectFile></Server></Serverliste>");
                IRalvizoProvider prov = RalvizoProviderFactory.Create();
                Assert.Equal(file, prov.DbName);
                Assert.True(prov.CheckUsable());
            }
        }

        // The admin list names the databases of a type; NewProvider opens one of them.
        [Fact]
        public void DatabasesOfAdminListGiveProviders()
        {
            // This list lives under the common application data folder, not in the DbLists folder,
            // so the finally block deletes it itself.
            string adminList = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Zennelia2010", "Connections.XML");
            using (var lists = new DbLists().Add("FRILOCROSSSECTIONS", "sqlite").Save(adminList))
            {
                try
                {
                    // Single throws unless exactly one cross-section database and one connection
                    // come back, which matches the one saved entry.
                    IFlDatabase db = RalvizoProviderFactory.GetDatabases(DbType.CrossSectionDb).Single();
                    IFlConnection conn = RalvizoProviderFactory.GetConnections(true).Single();
                    IRalvizoProvider prov = RalvizoProviderFactory.NewProvider(conn, db);
                    // The SQLite file is the list's Name plus .db, inside the DbLists folder.
                    Assert.Equal(Path.Combine(lists.Dir, lists.Name + ".db"), prov.DbName);
                    // The list has no FRILODATABASE entry, so no project database is found.
                    Assert.Empty(RalvizoProviderFactory.GetDatabases(DbType.ProjectDb));
                }
                finally
                {
                    File.Delete(adminList);
                }
            }
        }

        // The user's connections.
        [Fact]
        public void ConnectionsOfUserList()
        {
            using (new DbLists().Add("FRILODATABASE", "mariadb").Add("FRILOCROSSSECTIONS", "firebird4").Save())
            {
                var conns = RalvizoProviderFactory.GetConnections(false).ToList();
                // The connections come back in the order the entries were added.
                Assert.Equal(new[] { "mariadb", "firebird4" }, conns.Select(c => c.Provider));
                Assert.Equal(3050, conns[1].ServerPort);
            }
        }

        // A provider made by name checks its server and reports its version.
        [Theory]
        [InlineData("MariaDB", "127.0.0.1", 3306, "MariaDB")]
        [InlineData("Firebird4", "127.0.0.1", 3050, "3.")]
        public void ProviderByNameReachesServer(string provName, string server, int port, string version)
        {
            // MariaDB connects to its mysql database. Firebird gets a new file under /tmp named
            // with the first 8 of the 32 hex digits of a new GUID.
            string name = provName == "MariaDB" ? "mysql" : "/tmp/zt" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".fdb";
            var prov = RalvizoProviderFactory.Create(name, server, provName, DbLists.User, DbLists.Password, false, port);
            try
            {
                Assert.True(prov.CheckUsable());
                Assert.True(prov.CheckConnection());
                Assert.Contains(version, prov.ServerVersion);
                // a statement the server refuses is reported
                Assert.Throws<FLInterfaceException>(() => prov.ExecuteCommand("CREATE TABLE ZT_REFUSED (A NOSUCHTYPE)"));
                // This second provider has the same settings except the password "wrong"; it is
                // used for the failure checks.
                var wrong = RalvizoProviderFactory.Create(name, server, provName, DbLists.User, "wrong", false, port);
                // MariaDB's answers false, Firebird's throws.
                var e = Record.Exception(() => Assert.False(wrong.CheckConnection()));
                // Both outcomes pass: null means CheckConnection returned false, otherwise the
                // exception must be FLInterfaceException.
                Assert.True(e == null || e is FLInterfaceException);
                // the message names the connection without its password
                Assert.DoesNotContain("wrong", Record.Exception(() => wrong.CheckUsable())?.Message ?? "");
            }
            finally
            {
                // For MariaDB the name is mysql and no such file exists; File.Delete does not
                // throw for a missing file.
                File.Delete(name);
            }
        }

        // Without a server: MS SQL Server can't run here, the provider stops at the connection.
        [Fact]
        public void MsSqlWithoutServerIsNotUsable()
        {
            var prov = RalvizoProviderFactory.Create("ZT", "127.0.0.1", "mssql", DbLists.User, DbLists.Password, false, 1433);
            // The MS SQL provider type is still built without a server; only CheckConnection
            // fails.
            Assert.Equal("JALDERO.DB.IntfMsSQL.RalvizoProviderMsSql", prov.GetType().FullName);
            Assert.False(prov.CheckConnection());
        }

        // A DataSet goes in in bulk, with progress.
        [Fact]
        public void AddTablesImportsDataSetWithProgress()
        {
            using (var lists = new DbLists().Add("FRILODATABASE", "sqlite").Save())
            {
                IRalvizoProvider prov = RalvizoProviderFactory.Create();
                var t = new DataTable("Items");
                t.Columns.Add("Name", typeof(string));
                t.Columns.Add("Size", typeof(double));
                // The apostrophe puts a quote inside a value, both for the import and for the
                // lookup at the end.
                t.Rows.Add("a'b", 1.5);
                t.Rows.Add("c", 2.0);
                var ds = new DataSet();
                ds.Tables.Add(t);
                int max = 0, steps = 0;
                prov.ProgressMaxStep += m => max = m;
                prov.ProgressStep += s => steps++;
                // CheckTableExist gets the DataTable before AddTables imports the two rows.
                prov.CheckTableExist(t, false, null, new List<string>());
                prov.AddTables(ds);
                // Two rows give a maximum of 2 and two step events.
                Assert.Equal(2, max);
                Assert.Equal(2, steps);
                // The row found for "a'b" must carry its Size of 1.5 back out.
                Assert.Equal(1.5, prov.FindTableRowToId("Items", "a'b", "Name", "Size")["Size"]);
            }
        }

        // Columns are added and measured.
        [Fact]
        public void ColumnsAreAddedAndSized()
        {
            using (var lists = new DbLists().Add("FRILODATABASE", "mariadb").Save())
            {
                IRalvizoProvider prov = RalvizoProviderFactory.Create();
                try
                {
                    // The finally block drops this MariaDB database by the list's Name, whatever
                    // the asserts do.
                    prov.CheckExist();
                    var t = new DataTable("Items");
                    t.Columns.Add("Id", typeof(int));
                    t.Columns.Add("Name", typeof(string));
                    prov.CheckTableExist(t, false, null, new List<string>());
                    // The int column reports size 0; only the string column takes its length from
                    // MaxLength.
                    Assert.Equal(0, prov.GetColumnSize("Items", "Id"));
                    Assert.False(prov.ColumnExists("Items", "Note"));
                    prov.AddTableColumn("Items", new ItemType { Name = "Note", DataType = typeof(string), MaxLength = 40 });
                    Assert.True(prov.ColumnExists("Items", "Note"));
                    Assert.Equal(40, prov.GetColumnSize("Items", "Note"));
                    // Note is widened from 40 to 80, and reading it back confirms the change.
                    prov.SetColumnSize("Items", "Note", 80);
                    Assert.Equal(80, prov.GetColumnSize("Items", "Note"));
                }
                finally
                {
                    prov.ExecuteCommand("DROP DATABASE " + lists.Name);
                }
            }
        }

        // The trace goes to DBIntf.log in the temp folder.
        [Fact]
        public void TraceIsSavedAsXml()
        {
            using (var lists = new DbLists().Add("FRILODATABASE", "sqlite").Save())
            {
                IRalvizoProvider prov = RalvizoProviderFactory.Create();
                // The order is TraceStart, then a Begin/End pair around one statement, then
                // TraceSaveLog, which writes the file read below.
                prov.TraceStart();
                prov.TraceBegin("block");
                prov.ExecuteScalar("SELECT 1");
                prov.TraceEnd("block");
                prov.TraceSaveLog();
                string log = File.ReadAllText(Path.Combine(Zennelia.Environment.TmpPath, "DBIntf.log"));
                Assert.Contains("Msg=\"Begin: block\"", log);
                // The log is XML, so the statement's angle brackets appear as &lt; and &gt;.
                Assert.Contains("executeScalar &lt;SELECT 1&gt;", log);
                // The End message is matched only up to its opening parenthesis.
                Assert.Contains("Msg=\"End: block (", log);
            }
        }

        // With nothing in the registry the settings give the code's defaults.
        [Fact]
        public void SettingsDefaults()
        {
            using (new DbLists())
            {
                Assert.Equal("firebird", FLSettings.Provider());
                Assert.Equal(3050, FLSettings.Port);
                Assert.Equal("sysdba", FLSettings.DBUser());
                Assert.Equal(DbLists.UserList, FLSettings.ConnectionsPath());
            }
        }

        [Fact]
        public void UnknownProviderIsRefused()
        {
            // This five-argument Create gets a provider name the factory does not know, and the
            // message must quote it.
            var e = Assert.Throws<FLInterfaceException>(() => RalvizoProviderFactory.Create("x", "", "oracle", "", ""));
            Assert.Contains("'oracle'", e.Message);
        }

        [Fact]
        public void ProviderWithoutAssemblyIsRefused()
        {
            // Unlike the oracle case, only the exception type is checked here, not the message.
            Assert.Throws<FLInterfaceException>(() => RalvizoProviderFactory.Create("x", "", "sqlce4", "", ""));
        }

        [Fact]
        public void MissingListsAreReported()
        {
            using (new DbLists())
            {
                // DbLists is made but never saved, so Create finds no list and must say so.
                var e = Assert.Throws<FLInterfaceException>(() => RalvizoProviderFactory.Create());
                Assert.Contains("server/connection list missing", e.Message);
            }
        }

        [Fact]
        public void MissingDatabaseEntryIsReported()
        {
            using (new DbLists().Add("FRILOCROSSSECTIONS", "sqlite").Save())
            {
                // Only the cross-section entry is saved, so asking for the project database names
                // the missing FRILODATABASE entry.
                var e = Assert.Throws<FLInterfaceException>(() => RalvizoProviderFactory.Create(DbType.ProjectDb));
                Assert.Contains("FRILODATABASE", e.Message);
            }
        }
    }
}
