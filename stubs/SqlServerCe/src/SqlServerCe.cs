// Stand-in for System.Data.SqlServerCe (SQL Server Compact, which has no engine outside Windows).
// Only the members the SqlCe provider calls. Each database is an SQLite file; the SQL Server
// Compact statements the provider sends are rewritten into SQLite's form before they run.
// Real .sdf files cannot be read.
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception inner) : base(message, inner)
        {
        }

        internal static T Wrap<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (SQLiteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }
    }

    public class SqlCeConnection : DbConnection
    {
        internal readonly SQLiteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            Inner = new SQLiteConnection(connectionString);
        }

        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();
        public override void Open() => SqlCeException.Wrap(() => { Inner.Open(); return 0; });
        /// <summary>
        /// SQL Server Compact returns a SqlCeTransaction here, but this stub returns SQLite's own
        /// transaction object.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCeCommand(null, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection(null);
        public override DbCommand CreateCommand() => new SqlCeCommand();
    }

    public class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

        /// <summary>
        /// SQL Server Compact keeps the precision and scale arguments on the parameter, but this
        /// stub drops them.
        /// </summary>
        public SqlCeParameter(string parameterName, SqlDbType dbType, int size, ParameterDirection direction, bool isNullable,
            byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            ParameterName = parameterName;
            DbType = new SqlParameter { SqlDbType = dbType }.DbType;
            Size = size;
            Direction = direction;
            IsNullable = isNullable;
            SourceColumn = sourceColumn;
            SourceVersion = sourceVersion;
            Value = value;
        }

        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;

        internal SQLiteParameter ToSQLite()
        {
            return new SQLiteParameter(ParameterName, DbType, Size, SourceColumn)
            {
                Direction = Direction,
                IsNullable = IsNullable,
                SourceVersion = SourceVersion,
                SourceColumnNullMapping = SourceColumnNullMapping,
                Value = Value
            };
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly SQLiteParameterCollection _inner;

        internal SqlCeParameterCollection(SQLiteParameterCollection inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// This stub hands SQLite a copy of the parameter, so later changes to it have no effect.
        /// SQL Server Compact's collection holds the added parameter itself.
        /// </summary>
        public SqlCeParameter Add(SqlCeParameter value)
        {
            _inner.Add(value.ToSQLite());
            return value;
        }
    }

    public class SqlCeCommand : DbCommand
    {
        private static readonly (Regex, string)[] Rewrites =
        {
            (new Regex(@"Information_Schema\.Tables\s+WHERE\s+TABLE_NAME\s*=", RegexOptions.IgnoreCase),
                "sqlite_master WHERE type = 'table' AND name ="),
            (new Regex(@"^\s*SELECT \* FROM information_schema\.COLUMNS WHERE TABLE_NAME\s*=\s*('(?:[^']|'')*')\s*AND COLUMN_NAME\s*=", RegexOptions.IgnoreCase),
                "SELECT * FROM pragma_table_info($1) WHERE name ="),
            // SQLite keeps no declared maximum length: no row, as for a missing column.
            (new Regex(@"^\s*select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema\.columns .*$", RegexOptions.IgnoreCase | RegexOptions.Singleline),
                "SELECT NULL AS COLUMN_NAME, NULL AS CHARACTER_MAXIMUM_LENGTH WHERE 0"),
            (new Regex(@"^\s*SELECT\s+TOP\s*\((\d+)\)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline),
                "SELECT $2 LIMIT $1;"),
            (new Regex(@"^\s*SELECT TABLE_NAME FROM INFORMATION_SCHEMA\.TABLES WHERE TABLE_TYPE = 'TABLE'\s*$", RegexOptions.IgnoreCase),
                "SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'"),
            (new Regex(@"\bINT IDENTITY PRIMARY KEY", RegexOptions.IgnoreCase), "INTEGER PRIMARY KEY AUTOINCREMENT")
        };

        private static readonly Regex AlterColumn = new Regex(@"^\s*ALTER TABLE\s+\S+\s+ALTER COLUMN\b", RegexOptions.IgnoreCase);

        private readonly SQLiteCommand _inner = new SQLiteCommand();
        private SqlCeConnection _connection;

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        public new SqlCeParameterCollection Parameters => new SqlCeParameterCollection(_inner.Parameters);
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbConnection DbConnection
        {
            get => _connection;
            set => _connection = (SqlCeConnection)value;
        }

        protected override DbTransaction DbTransaction
        {
            get => _inner.Transaction;
            set => _inner.Transaction = (SQLiteTransaction)value;
        }

        public override void Cancel() => _inner.Cancel();
        public override void Prepare() => Ready().Prepare();
        protected override DbParameter CreateDbParameter() => new SqlCeParameter();

        public override int ExecuteNonQuery()
        {
            // SQL Server Compact runs such a statement. Here it never reaches the database and
            // reports 0 rows.
            if (AlterColumn.IsMatch(CommandText ?? ""))
                return 0; // SQLite columns take any length
            return SqlCeException.Wrap(() => Ready().ExecuteNonQuery());
        }

        public override object ExecuteScalar() => SqlCeException.Wrap(() => Ready().ExecuteScalar());

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => SqlCeException.Wrap(() => Ready().ExecuteReader(behavior));

        private SQLiteCommand Ready()
        {
            string sql = CommandText ?? "";
            foreach (var (pattern, replacement) in Rewrites)
                sql = pattern.Replace(sql, replacement);
            _inner.CommandText = sql;
            _inner.CommandType = CommandType;
            _inner.Connection = _connection?.Inner;
            return _inner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter()
        {
        }

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
        {
            SelectCommand = new SqlCeCommand(selectCommandText, connection);
        }
    }

    public class SqlCeEngine
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>Creates the empty database file.</summary>
        public void CreateDatabase()
        {
            using (var conn = new SqlCeConnection(_connectionString))
            {
                conn.Open();
                // SQLite writes the file on the first change.
                new SqlCeCommand("PRAGMA user_version = 1", conn).ExecuteNonQuery();
            }
        }

        /// <summary>An SQLite file needs no format upgrade.</summary>
        public void Upgrade()
        {
        }
    }
}
