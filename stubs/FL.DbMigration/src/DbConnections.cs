// Stand-in for the maker's FL.DbMigration library, which is not in the repository: only the
// members the service tool calls. It copies every table of each database from one database
// provider into another through the JALDERO provider interface.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JALDERO.DB.Interface;

namespace FL.DbMigration
{
    /// <summary>
    /// The databases to migrate, one group per database type.
    /// </summary>
    public class DbConnections
    {
        private readonly List<DbTypeGroup> _dbTypes = new List<DbTypeGroup>();

        public IEnumerable<DbTypeGroup> DbTypes => _dbTypes;

        public void Init()
        {
            _dbTypes.Clear();
            foreach (RalvizoProviderFactory.DbType type in System.Enum.GetValues(typeof(RalvizoProviderFactory.DbType)))
            {
                _dbTypes.Add(new DbTypeGroup(new DbItem { DbType = type }));
            }
        }
    }

    public class DbTypeGroup
    {
        private readonly List<DbItem> _dbs;

        internal DbTypeGroup(params DbItem[] dbs)
        {
            _dbs = dbs.ToList();
        }

        public IEnumerable<DbItem> Dbs => _dbs;

        /// <summary>
        /// Copies every table, with its rows, of each database that has both providers set.
        /// </summary>
        public void ImportDbs()
        {
            foreach (DbItem db in _dbs.Where(d => d.FromProvider != null && d.ToProvider != null))
            {
                db.ToProvider.CheckExist();
                var data = new DataSet();
                foreach (string name in TableNames(db.FromProvider))
                {
                    DataTable table = db.FromProvider.GetTableListSelect("SELECT * FROM " + name);
                    table.TableName = name;
                    // The auto-increment key of the JALDERO tables keeps its values.
                    DataColumn id = table.Columns["Id"];
                    if (id != null && id.DataType == typeof(int))
                    {
                        id.AutoIncrement = true;
                        id.Unique = true;
                    }
                    db.ToProvider.CheckTableExist(table, true, null, new List<string>());
                    data.Tables.Add(table);
                }
                db.ToProvider.AddTables(data);
            }
        }

        private static IEnumerable<string> TableNames(IRalvizoProvider provider)
        {
            string sel;
            switch (provider.Name.ToLowerInvariant())
            {
                case "sqlite":
                    sel = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
                    break;
                case "mysql":
                    sel = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = DATABASE()";
                    break;
                case "firebird":
                    sel = "SELECT TRIM(RDB$RELATION_NAME) FROM RDB$RELATIONS WHERE RDB$SYSTEM_FLAG = 0 AND RDB$VIEW_BLR IS NULL";
                    break;
                case "mssql":
                    sel = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";
                    break;
                default: // SQL Server Compact
                    sel = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'TABLE'";
                    break;
            }
            return provider.GetTableListSelect(sel).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
        }
    }

    /// <summary>
    /// One database: the provider it is read from and the one it is written to.
    /// </summary>
    public class DbItem
    {
        public RalvizoProviderFactory.DbType DbType { get; set; }
        public IRalvizoProvider FromProvider { get; set; }
        public IRalvizoProvider ToProvider { get; set; }
    }
}
