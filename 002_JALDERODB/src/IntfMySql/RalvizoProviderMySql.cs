/*
 * Implements the provider for MySQL by building SQL text from DataTable metadata and row values.
 * It runs each statement through ADO.NET objects from MySqlConnector and turns driver errors into
 * FLInterfaceException. Most methods open their own connection from NewConnection, which is built
 * from ConnectionString, and dispose it before returning. CheckExist instead connects without a
 * database so that it can create the schema, so it has to run before anything that needs the
 * database to exist. The constructor fills MDict, which maps CLR types to column types for
 * CreateTable. The _mTransaction field is shared: NewCommand attaches it to the commands it
 * creates, and Commit or Rollback end it. The explicit IRalvizoProvider members forward to the
 * inherited members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using JALDERO.DB.Interface;
using JALDERO.DB.IntfSQLBase;
using MySqlConnector;

namespace JALDERO.DB.IntfMySql
{
    public class RalvizoProviderMySql : RALVIZOProviderSQLBase, IRalvizoProvider
    {
        /// <summary>
        /// A writable copy of the en-GB date format (false ignores user overrides). The constructor
        /// changes its patterns, and Format passes it to DateTime.ToString.
        /// </summary>
        private readonly DateTimeFormatInfo _mDateFormatterE = new CultureInfo("en-GB",false).DateTimeFormat;
        /// <summary>
        /// The transaction that NewCommand(string, IDbConnection) attaches to every command it
        /// creates. While it is null, commands run outside any transaction. Commit and Rollback set
        /// it back to null.
        /// </summary>
        private IDbTransaction _mTransaction;

        /// <summary>
        /// Passes "MySQL" as the provider name to the base class. MDict.Add throws on a key that is
        /// already present, so each CLR type can be registered only once. uint shares the INTEGER
        /// column type with int, and pooling is switched on by default.
        /// </summary>
        public RalvizoProviderMySql(string dbName, string server, string userName, string pw, bool useAlias)
            : base("MySQL", dbName, server, userName, pw, useAlias)
        {
            MDict.Add(typeof(int), new FlDataType {Name = "INTEGER"});
            MDict.Add(typeof(uint), new FlDataType {Name = "INTEGER"});
            MDict.Add(typeof(string), new FlDataType {Name = "VARCHAR(XXX)"});
            MDict.Add(typeof(long), new FlDataType {Name = "BIGINT"});
            MDict.Add(typeof(DateTime), new FlDataType {Name = "DATETIME"});
            MDict.Add(typeof(double), new FlDataType {Name = "DOUBLE"});
            MDict.Add(typeof(byte[]), new FlDataType {Name = "LONGBLOB"});
            // Only standard format specifiers use these patterns. In Format's custom pattern, '-'
            // is literal and ':' takes the culture's time separator, which stays ':' because it is
            // not changed here.
            _mDateFormatterE.ShortDatePattern = "YYYY-MM-DD";
            _mDateFormatterE.DateSeparator = "/";
            _mDateFormatterE.ShortTimePattern = "HH-mm-ss";
            Pooling = true;
        }

        #region Properties

        /// <summary>
        /// Has the same settings as ConnectionString, but with no Database and with SSL turned off.
        /// CheckExist uses it to reach the server while the schema may not exist yet.
        /// </summary>
        public string ConnectionStringWithoutDb
        {
            get
            {
                var connBuilder = new MySqlConnectionStringBuilder
                {
                    CharacterSet = "utf8",
                    UserID = UserName,
                    Server = ServerName,
                    Password = Password,
                    Port = (uint) Port,
                    Pooling = Pooling,
                    SslMode = MySqlSslMode.None
                };
                return connBuilder.ToString();
            }
        }

        /// <summary>
        /// Rebuilt on each read, so changes to DbName, Port or Pooling apply to the next connection
        /// that NewConnection creates.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                var db = DbName;
                var connBuilder = new MySqlConnectionStringBuilder
                {
                    CharacterSet = "utf8",
                    UserID = UserName,
                    Server = ServerName,
                    Password = Password,
                    Database = db,
                    Port = (uint) Port,
                    Pooling = Pooling
                };
                return connBuilder.ToString();
            }
        }

        public string Upper
        {
            get { return "UPPER"; }
        }

        /// <summary>
        /// Produces SQL text, not a value: for example, Modulo("Col", 3) returns "MOD(Col,3)".
        /// </summary>
        public string Modulo(string op1, int op2)
        {
            return "MOD(" + op1 + "," + op2 + ")";
        }

        /// <summary>
        /// Resolves to the three-string GetTableListSelect overload and produces "SELECT * FROM t
        /// WHERE ID&gt;1 LIMIT 0, 1". The result holds at most one row, and only rows whose ID is
        /// greater than 1 qualify.
        /// </summary>
        public DataTable GetFirstTableRow(string tableName)
        {
            return GetTableListSelect(tableName, "*", "ID>1 LIMIT 0, 1");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Emits one column definition per DataColumn, with the type taken from GetType on the
        /// column's DataType and MaxLength. When autoId is set, the column named Id (matched
        /// case-insensitively) gets AUTO_INCREMENT and a PRIMARY KEY (Id) clause is appended. For
        /// example, Id and Name with autoId gives "CREATE TABLE IF NOT EXISTS T (Id INTEGER
        /// AUTO_INCREMENT,Name …,PRIMARY KEY (Id)) DEFAULT CHARSET=utf8;".
        /// </summary>
        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            var nCols = t.Columns.Count;
            var cmdStr = "CREATE TABLE IF NOT EXISTS " + t.TableName + " (";
            var i = 0;
            foreach (DataColumn collName in t.Columns)
            {
                var s = GetType(collName.DataType, collName.MaxLength);
                cmdStr += collName.ColumnName + " " + s;
                if (autoId && string.Compare(collName.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) == 0)
                    cmdStr += " AUTO_INCREMENT";
                // The separator goes between columns but not after the last one; the primary key
                // clause adds its own leading comma.
                if (i < nCols - 1)
                    cmdStr += ",";
                i++;
            }
            if (autoId) cmdStr += ",PRIMARY KEY (Id)";
            cmdStr += ") DEFAULT CHARSET=utf8;";
            Trace(cmdStr);
            ExecuteCommand(cmdStr);
        }

        /// <summary>
        /// sel is everything after SELECT, including FROM. constraint becomes the WHERE clause and
        /// order is appended verbatim. For example, ("* FROM T", "A=1", "ORDER BY B", 10) gives
        /// "SELECT * FROM T WHERE A=1 ORDER BY B Limit 10 ;". A limit of zero or less adds no LIMIT
        /// clause.
        /// </summary>
        public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
        {
            var sel1 = "SELECT ";
            var t = new DataTable {Locale = CultureInfo.InvariantCulture};
            using (var conn = NewConnection())
            {
                try
                {
                    // If NewConnection does not yield a MySqlConnection, no query runs and the
                    // method returns an empty table.
                    if (conn is MySqlConnection connect)
                    {
                        connect.Open();
                        sel1 += sel;
                        if (!string.IsNullOrEmpty(constraint)) sel1 += " WHERE " + constraint;
                        if (!string.IsNullOrEmpty(order)) sel1 += " " + order;
                        if (limit > 0) sel1 += " Limit " + limit.ToString(CultureInfo.InvariantCulture) + " ";
                        sel1 += ";";
                        using (var da = new MySqlDataAdapter(sel1, connect))
                        {
                            da.Fill(t);
                        }
                    }
                }
                catch (MySqlException er)
                {
                    // Only MySqlException is wrapped here, and the generated SQL goes into the
                    // exception so the failing statement can be seen. Other exceptions propagate
                    // unchanged.
                    throw new FLInterfaceException("Database='" + DbName + "'", sel1, er);
                }
            }
            return t;
        }

        /// <summary>
        /// The result table takes the queried table's name. The adapter opens and closes its own
        /// connection from ConnectionString, so this overload does not go through NewConnection.
        /// Any exception is rethrown as FLInterfaceException carrying its text.
        /// </summary>
        public override DataTable GetTableListSelect(string name, string sel, string constraint)
        {
            var t = new DataTable
            {
                TableName = name,
                Locale = CultureInfo.InvariantCulture
            };
            try
            {
                var cmd1 = "SELECT " + sel + " FROM " + name;
                if (!string.IsNullOrEmpty(constraint)) cmd1 += " WHERE " + constraint;
                Trace(cmd1);
                var adap = new MySqlDataAdapter(cmd1, ConnectionString);
                adap.Fill(t);
                adap.Dispose();
            }
            catch (Exception er)
            {
                throw new FLInterfaceException(er.ToString());
            }
            return t;
        }

        /// <summary>
        /// Qualifies the table with the database name; the local variable named table holds DbName,
        /// not the table. Only id is sent as the parameter ?id, while key and cols are inserted as
        /// text, and cols defaults to "*" when it is null or empty. FillSchema runs after Fill, so
        /// the returned row's table also carries the source schema, such as the primary key. The
        /// method returns the first match, or null when there is none.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, string id, string key, string cols)
        {
            var table = DbName;
            var t = new DataTable {Locale = CultureInfo.InvariantCulture};
            if (string.IsNullOrEmpty(cols)) cols = "*";
            var req = "SELECT " + cols + " FROM " + table + "." + tableName + " WHERE " + key + " = ?id;";
            Trace(req);
            try
            {
                using (var da = new MySqlDataAdapter(req, ConnectionString))
                {
                    da.SelectCommand.Parameters.AddWithValue("?id", id);
                    da.Fill(t);
                    da.FillSchema(t, SchemaType.Source);
                }
                if (t.Rows.Count > 0) return t.Rows[0];
            }
            catch (Exception er)
            {
                throw new FLInterfaceException("error accessing database", er);
            }
            return null;
        }

        /// <summary>
        /// Converts the id with the invariant culture, so the parameter text has no group
        /// separators.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, int id, string key)
        {
            return FindTableRowToId(tableName, id.ToString(CultureInfo.InvariantCulture), key, "*");
        }

        /// <summary>
        /// Loads the whole table and returns the row at a zero-based position, or null when the
        /// index is past the end. A negative index passes the check, and the throw from Rows[index]
        /// is then wrapped in FLInterfaceException.
        /// </summary>
        public DataRow FindTableRowToIndex(DataTable table, int index)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var dt = new DataTable {Locale = CultureInfo.InvariantCulture};
                    var cmds = "SELECT * FROM " + table.TableName;
                    Trace(cmds);
                    using (var da = new MySqlDataAdapter(cmds, conn as MySqlConnection))
                    {
                        da.Fill(dt);
                    }
                    if (dt.Rows.Count > 0 && index < dt.Rows.Count)
                        return dt.Rows[index];
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Builds SET clauses for every column except Id, numbering the parameters ?par0, ?par1 and
        /// so on. For example, Id, Name and Age give "UPDATE T SET Name=?par0,Age=?par1 WHERE
        /// cond". The second loop has to visit the columns in the same order and skip the same Id
        /// column so that each number binds the right value. cond is appended as raw SQL.
        /// </summary>
        public void UpdateTableRows(DataTable table, DataRow row, string cond)
        {
            var req = "UPDATE " + table.TableName + " SET ";
            var i = 0;
            foreach (var tc in table.Columns)
            {
                var co = (DataColumn)tc;
                var name = tc.ToString();
                if (string.Compare(co.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (i > 0) req += ",";
                    req += name + "=?par" + i.ToString(CultureInfo.InvariantCulture);
                    i++;
                }
            }
            req += (" WHERE " + cond);
            Trace(req);
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    // NewConnection returns IDbConnection, so this call uses the overload that
                    // attaches _mTransaction.
                    using (var cmd = NewCommand(req, conn) as MySqlCommand)
                    {
                        // If the command is not a MySqlCommand, the method returns without
                        // updating anything and without an error.
                        if (cmd != null)
                        {
                            i = 0;
                            foreach (DataColumn co in table.Columns)
                            {
                                if (string.Compare(co.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    var parName = "?par" + i.ToString(CultureInfo.InvariantCulture);
                                    cmd.Parameters.AddWithValue(parName, row[co.ColumnName]);
                                    i++;
                                }
                            }
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException(er.ToString());
                }
            }
        }

        /// <summary>
        /// Turns the row's key value into a quoted MySQL literal by doubling backslashes and then
        /// single quotes. For example, O'B\x becomes 'O''B\\x'. A DBNull key becomes '' because
        /// DBNull's string form is empty.
        /// </summary>
        public void UpdateTableRow(DataTable table, DataRow row, string key)
        {
            var cond = (key + " = '" + (row[key]?.ToString() ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'");
            UpdateTableRows(table, row, cond);
        }

        /// <summary>
        /// Binds the key value, as a string, to ?key instead of splicing it into the SQL. The
        /// method returns true even when no row matched; failures throw.
        /// </summary>
        public override bool RemoveTableRow(DataRow row, DataTable table, string key)
        {
            var cmdStr = "DELETE FROM " + table.TableName + " WHERE " + key + " = ?key;";
            Trace(cmdStr);
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn) as MySqlCommand)
                    {
                        if (cmd != null)
                        {
                            cmd.Parameters.AddWithValue("?key", row[key]?.ToString() ?? "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", cmdStr, er);
                }
            }
            return true;
        }

        /// <summary>
        /// Renders a value as SQL literal text. A DateTime is parsed from the value's string form
        /// using the current culture, then written as quoted "yyyy-MM-dd HH:mm:ss". A string is cut
        /// to maxLength, or to 255 when maxLength is zero or less, and its quotes are doubled
        /// afterwards, so the result can be longer than the limit. For example, ab'c gives 'ab''c'.
        /// Other types return ToString unquoted.
        /// </summary>
        private string Format(Type t, object o, int maxLength)
        {
            if (t == MDateTimeType)
            {
                var sd = DateTime.Parse(o.ToString());
                var res = sd.ToString("yyyy-MM-dd HH:mm:ss", _mDateFormatterE);
                return "'" + res + "'";
            }
            if (t == MStringType)
            {
                var max = maxLength > 0 ? maxLength : 255;
                if (o.ToString().Length > max) o = o.ToString().Substring(0, max);
                o = o.ToString().Replace("'", "''");
                return "'" + o + "'";
            }
            return o.ToString();
        }

        /// <summary>
        /// CHANGE COLUMN replaces the whole column definition: size 100 gives "CHANGE COLUMN c c
        /// VARCHAR(100) NULL DEFAULT NULL", so any other type or attribute becomes a nullable
        /// VARCHAR. Errors here are not wrapped in FLInterfaceException.
        /// </summary>
        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            var cmdStr = "ALTER TABLE " + tableName + " CHANGE COLUMN "
                         + columnName + " " + columnName + " VARCHAR(" + size + ") NULL DEFAULT NULL";
            using (var conn = NewConnection())
            {
                conn.Open();
                using (var cmd = (NewCommand(cmdStr, conn) as MySqlCommand))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts by position with no column list, one ?parN for each DataColumn, including Id.
        /// For example, three columns give "INSERT INTO T VALUES (?par0,?par1,?par2);". The
        /// DataTable's columns must therefore match the database table in count and order. i and j
        /// always advance together.
        /// </summary>
        public void AddTableRow(DataRow row, DataTable table)
        {
            Trace("addTableRow");
            var cmdStr = "INSERT INTO " + table.TableName + " VALUES (";
            var i = 0;
            var j = 0;
            foreach (var tc in table.Columns)
            {
                if (j > 0) cmdStr += ",";
                cmdStr += ("?par" + j.ToString(CultureInfo.InvariantCulture));
                j++;
                i++;
            }
            cmdStr += ");";
            Trace(cmdStr);
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = (NewCommand(cmdStr, conn) as MySqlCommand))
                    {
                        cmd.CommandText = cmdStr;
                        i = 0;
                        j = 0;
                        foreach (var tc in table.Columns)
                        {
                            var parName = "?par" + j.ToString(CultureInfo.InvariantCulture);
                            // Values are taken by position, row[i], matching the numbering used
                            // when the statement was built.
                            cmd.Parameters.AddWithValue(parName, row[i]);
                            j++;
                            i++;
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException(er.ToString());
                }
            }
        }

        /// <summary>
        /// Inserts only the columns whose value is not DBNull and whose name is not id in any
        /// letter case, and lists those columns by name. For example, Id, Name and a DBNull Note
        /// give "INSERT INTO T(Name) VALUES (?par0);". Both loops apply the same filter so the
        /// parameter numbers match. Only MySqlException is wrapped; other exceptions propagate.
        /// </summary>
        public void AddTableRow(ref DataRow row, DataTable table, string key, string val)
        {
            var i = 0;
            var j = 0;
            var vals = "";
            var cols = "";
            foreach (DataColumn co in table.Columns)
            {
                if (row.ItemArray[i].GetType() != typeof(DBNull) && co.ColumnName.ToLower() != "id")
                {
                    if (j > 0)
                    {
                        vals += ",";
                        cols += ",";
                    }
                    vals += "?par" + j.ToString(CultureInfo.InvariantCulture);
                    cols += co.ColumnName;
                    j++;
                }
                i++;
            }
            var cmdStr = "INSERT INTO " + table.TableName + "(" + cols + ") VALUES (" + vals + ");";
            Trace(cmdStr);
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = (NewCommand(cmdStr, conn) as MySqlCommand))
                    {
                        i = 0;
                        j = 0;
                        foreach (DataColumn co in table.Columns)
                        {
                            if (row.ItemArray[i].GetType() != typeof(DBNull) && co.ColumnName.ToLower() != "id")
                            {
                                var parName = "?par" + j.ToString(CultureInfo.InvariantCulture);
                                cmd.Parameters.AddWithValue(parName, row[co.ColumnName]);
                                j++;
                            }
                            i++;
                        }
                        Trace(cmdStr);
                        cmd.ExecuteNonQuery();
                        // Writes the key generated by the server back into the caller's row, so
                        // the row carries the new Id afterwards.
                        if (table.Columns["Id"] != null)
                            row["Id"] = cmd.LastInsertedId;
                    }
                }
                catch (MySqlException er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", cmdStr, er);
                }
            }
        }

        /// <summary>
        /// Runs a complete SQL statement with a 600-second timeout. TableExist, ServerVersion and
        /// the base class's GetTableRow all depend on this overload.
        /// </summary>
        public override DataTable GetTableListSelect(string sel)
        {
            var t = new DataTable {Locale = CultureInfo.InvariantCulture};
            Trace(sel);
            using (var adap = new MySqlDataAdapter(sel, ConnectionString))
            {
                adap.SelectCommand.CommandTimeout = 600;
                try
                {
                    adap.Fill(t);
                }
                catch (MySqlException er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", sel, er);
                }
            }
            return t;
        }

        /// <summary>
        /// Creates the table through CreateTable only when TableExist finds none. The return value
        /// is 1 in both cases.
        /// </summary>
        public int CheckTableExist(DataTable table, bool autoId, string indexColumn, List<string> constraints)
        {
            if (!TableExist(table)) CreateTable(table, autoId, indexColumn, constraints);
            return 1;
        }

        /// <summary>
        /// Looks the table up in information_schema for the current database, and returns true when
        /// at least one row matches. A MySqlException numbered 1146 caught here gives false; any
        /// other caught MySqlException falls through to true.
        /// </summary>
        public override bool TableExist(string name)
        {
            try
            {
                var dbBase = DbName;
                var req = "SELECT * FROM information_schema.tables WHERE table_schema='"+dbBase+"' AND table_name='" + name + "'";
                var res = GetTableListSelect(req);
                return (res.Rows.Count > 0);
            }
            catch (MySqlException er)
            {
                if (er.Number == 1146)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Errors thrown inside CheckExist's try block come out as FLInterfaceException and give
        /// false here. Exceptions from outside that block propagate to the caller.
        /// </summary>
        public bool CheckUsable()
        {
            try
            {
                CheckExist();
                return true;
            }
            catch (FLInterfaceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Connects through ConnectionStringWithoutDb, searches INFORMATION_SCHEMA.SCHEMATA for
        /// DbName and issues CREATE DATABASE when no row comes back. Running it twice is harmless,
        /// because the second run finds the schema.
        /// </summary>
        public override void CheckExist()
        {
            var cnnStr = ConnectionStringWithoutDb;
            using (var conn = new MySqlConnection(cnnStr))
            {
                try
                {
                    var cmdStr = "SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = '" + DbName +
                                 "'";
                    conn.Open();
                    var t = new DataTable("chk");
                    using (var ad = new MySqlDataAdapter(cmdStr, conn))
                    {
                        ad.SelectCommand.CommandTimeout = 600;
                        ad.Fill(t);
                    }
                    if (t.Rows.Count == 0)
                    {
                        using (var cmd = new MySqlCommand("CREATE DATABASE " + DbName + ";", conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", "Server='" + ServerName + "'", er);
                }
            }
        }

        public override bool ExecuteCommand(string cmdStr)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", cmdStr ,er);
                }
            }
            return true;
        }

        /// <summary>
        /// The freshly opened connection is attached only when the command has none. A command that
        /// already has a connection runs on that one, which then has to be open; the connection
        /// opened here is just disposed.
        /// </summary>
        public override void ExecuteCommand(IDbCommand cmd)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    if (cmd.Connection == null) cmd.Connection = conn;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'",
                        cmd.CommandText, er);
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query produces no rows.
        /// </summary>
        public object ExecuteScalar(string cmdStr)
        {
            object res;
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                    {
                        Trace("executeScalar <" + cmdStr + ">");
                        res = cmd.ExecuteScalar();
                    }
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException("Database='" + DbName + "'", cmdStr ,er);
                }
            }
            return res;
        }

        /// <summary>
        /// The as casts give null when the connection or transaction is not a MySQL type. The
        /// command is then built without that object instead of the call failing.
        /// </summary>
        public override System.Data.Common.DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return new MySqlCommand(cmdStr, conn as MySqlConnection, _mTransaction as MySqlTransaction);
        }

        /// <summary>
        /// Unlike NewCommand, this cast throws InvalidCastException for a connection that is not
        /// MySQL.
        /// </summary>
        public override System.Data.Common.DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return new MySqlDataAdapter(selStr, (MySqlConnection) conn);
        }

        /// <summary>
        /// Does nothing when no transaction is active. Clearing the field means commands created
        /// later run outside any transaction.
        /// </summary>
        public override void Commit()
        {
            if (_mTransaction != null)
            {
                _mTransaction.Commit();
                _mTransaction = null;
            }
        }

        public override void Rollback()
        {
            if (_mTransaction != null)
            {
                _mTransaction.Rollback();
                _mTransaction = null;
            }
        }

        /// <summary>
        /// Goes through the base GetTableRow, which runs the one-argument GetTableListSelect; any
        /// returned row means the column exists in this database.
        /// </summary>
        public override bool ColumnExists(string tableName, string columnName)
        {
            var cmdStr = "SELECT * FROM information_schema.COLUMNS WHERE TABLE_NAME ='" + tableName +
                         "' AND COLUMN_NAME = '" + columnName + "' AND TABLE_SCHEMA = '" + DbName + "'";
            return GetTableRow(cmdStr) != null;
        }
#endregion

#region New methods

        /// <summary>
        /// Returns an unopened connection; callers open it and dispose it.
        /// </summary>
        public override IDbConnection NewConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Chosen only when the static argument type is DbConnection. Unlike the IDbConnection
        /// overload, it attaches no transaction.
        /// </summary>
        public DbCommand NewCommand(string cmdStr, DbConnection conn)
        {
            return new MySqlCommand(cmdStr, conn as MySqlConnection);
        }

        /// <summary>
        /// Any command that is not a MySqlCommand, or is null, leaves that adapter slot null.
        /// </summary>
        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd)
        {
            var ad = new MySqlDataAdapter
            {
                SelectCommand = selCmd as MySqlCommand,
                InsertCommand = insCmd as MySqlCommand,
                UpdateCommand = updCmd as MySqlCommand,
                DeleteCommand = delCmd as MySqlCommand
            };
            return ad;
        }

        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn)
        {
            var par = new MySqlParameter
            {
                DbType = t,
                ParameterName = parName,
                Size = size,
                SourceColumn = srcColumn
            };
            return par;
        }

        /// <summary>
        /// Queries the server on every read and returns the first cell as text, or null when no row
        /// comes back.
        /// </summary>
        public string ServerVersion
        {
            get
            {
                var t = GetTableListSelect("SELECT @@version");
                return (t != null && t.Rows.Count > 0)
                    ? t.Rows[0][0].ToString()
                    : null;
            }
        }

#endregion

#region IRalvizoProvider Members

        event Progress IRalvizoProvider.ProgressStep
        {
            add
            {
                ProgressStep += value;
            }
            remove
            {
                ProgressStep -= value;
            }
        }

        event ProgressMax IRalvizoProvider.ProgressMaxStep
        {
            add
            {
                ProgressMaxStep += value;
            }
            remove
            {
                ProgressMaxStep -= value;
            }
        }

        void IRalvizoProvider.AddTableColumn(string collName, ItemType col)
        {
            AddTableColumn(collName, col);
        }

        int IRalvizoProvider.Port
        {
            get
            {
                return Port;
            }
            set
            {
                Port = value;
            }
        }

        string IRalvizoProvider.DbName
        {
            get
            {
                return DbName;
            }
        }

        void IRalvizoProvider.Open()
        {
            Open();
        }

        bool IRalvizoProvider.IsOpen()
        {
            return IsOpen();
        }

        void IRalvizoProvider.Close()
        {
            Close();
        }

        string IRalvizoProvider.Password
        {
            get
            {
                return Password;
            }
        }

        string IRalvizoProvider.Name
        {
            get
            {
                return Name;
            }
        }

        string IRalvizoProvider.ServerPublicName
        {
            get
            {
                return ServerPublicName;
            }
            set
            {
                ServerPublicName = value;
            }
        }

        string IRalvizoProvider.ServiceName
        {
            get
            {
                return ServiceName;
            }
            set
            {
                ServiceName = value;
            }
        }

        string IRalvizoProvider.FolderPath
        {
            get
            {
                return FolderPath;
            }
            set
            {
                FolderPath = value;
            }
        }


        int IRalvizoProvider.DbMode
        {
            get
            {
                return DbMode;
            }
            set
            {
                DbMode = value;
            }
        }

        string IRalvizoProvider.UserName
        {
            get
            {
                return UserName;
            }
        }

        int IRalvizoProvider.SyncPort
        {
            get
            {
                return SyncPort;
            }
            set
            {
                SyncPort = value;
            }
        }

        bool IRalvizoProvider.CheckFoldersToServer
        {
            get
            {
                return CheckFoldersToServer;
            }
            set
            {
                CheckFoldersToServer = value;
            }
        }

        bool IRalvizoProvider.Pooling
        {
            get
            {
                return Pooling;
            }
            set
            {
                Pooling = value;
            }
        }

        bool IRalvizoProvider.UseAlias
        {
            get
            {
                return UseAlias;
            }
        }

        bool IRalvizoProvider.IntegratedSecurity
        {
            get
            {
                return IntegratedSecurity;
            }
            set
            {
                IntegratedSecurity = value;
            }
        }

        void IRalvizoProvider.TraceStart()
        {
            TraceStart();
        }

        void IRalvizoProvider.TraceBegin(string name)
        {
            TraceBegin(name);
        }

        void IRalvizoProvider.TraceEnd(string name)
        {
            TraceEnd(name);
        }

        void IRalvizoProvider.TraceSaveLog()
        {
            TraceSaveLog();
        }

#endregion
}
}
