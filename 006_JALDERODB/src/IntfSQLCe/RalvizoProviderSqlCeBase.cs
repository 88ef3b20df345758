/*
 * Implements the provider for a SQL Server Compact database file whose path is DbName. The
 * constructor maps CLR types to SQL type names and SqlDbType values, which table creation and
 * parameter binding draw on. Every query or command opens a fresh SqlCeConnection from
 * NewConnection and disposes it when done, so calls share no connection or transaction. Read
 * methods fill a DataSet through NewAdapter and return the first table or its first row. Write
 * methods either build literal SQL text, with values passed through Format, or bind parameters,
 * then run it through ExecuteCommand.
 */
namespace JALDERO.DB.IntfSQLCe {
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Collections.Generic;
    using System.Data.Common;

    using JALDERO.DB;
    using JALDERO.DB.Interface;
    using JALDERO.DB.IntfSQL;

    public class RalvizoProviderSqlCeBase : RALVIZOProviderSQL, IDisposable {
        /// <summary>
        /// Earliest date that Validate lets through for DateTime parameters; earlier values are
        /// raised to it.
        /// </summary>
        private readonly DateTime _mDtMin = new DateTime(1900, 1, 1);

        public RalvizoProviderSqlCeBase(string name, string dbName, string server, string username, string pw, bool useAlias) : 
            base(name, dbName, server, username, pw, useAlias) {
            
            MDict.Add(typeof(int), new FlDataType {
                Name = "INT",
                Type = SqlDbType.Int
            });
            // uint is stored as INT, the same mapping as int.
            MDict.Add(typeof(uint), new FlDataType {
                Name = "INT",
                Type = SqlDbType.Int
            });
            MDict.Add(typeof(string), new FlDataType {
                Name = "NVARCHAR(XXX)",
                Type = SqlDbType.NText
            });
            MDict.Add(typeof(Int64), new FlDataType {
                Name = "BIGINT",
                Type = SqlDbType.BigInt
            });
            MDict.Add(typeof(DateTime), new FlDataType {
                Name = "DATETIME",
                Type = SqlDbType.DateTime
            });
            MDict.Add(typeof(double), new FlDataType {
                Name = "FLOAT",
                Type = SqlDbType.Float
            });
            MDict.Add(typeof(Byte[]), new FlDataType {
                Name = "VARBINARY(8000)",
                Type = SqlDbType.VarBinary
            });
        }

        /// <summary>
        /// The connection string holds only the data source, so DbName is a file path; CheckExist
        /// tests the same path with File.Exists.
        /// </summary>
        public override string ConnectionString {
            get {
                var n = DbName;
                return "Data Source = " + n;
            }
        }

        public override IDbConnection NewConnection() {
            return new SqlCeConnection(ConnectionString);
        }

        protected override void Open(IDbConnection conn) {
            conn.Open();
        }

        public string Upper {
            get {
                return "";
            }
        }

        /// <summary>
        /// Builds a modulo expression, e.g. Modulo("Id", 3) gives (Id % 3).
        /// </summary>
        public string Modulo(string op1, int op2) {
            return "(" + op1 + " % " + op2 + ")";
        }

        /// <summary>
        /// Returns a table holding at most one row, not the row itself.
        /// </summary>
        public DataTable GetFirstTableRow(string tableName) {
            return GetTableListSelect("SELECT TOP (1) * FROM " + tableName);
        }

        /// <summary>
        /// Column types come from GetType with the length capped at 4000, e.g. MaxLength 10000
        /// becomes 4000 while the default -1 stays -1. Auto-increment columns become IDENTITY
        /// PRIMARY KEY. The statement runs through ExecuteCommand(string), which opens its own
        /// connection.
        /// </summary>
        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints) {
            var colCount = t.Columns.Count;
            var cmd = "CREATE TABLE " + t.TableName + " (";
            var count = 0;
            foreach (DataColumn col in t.Columns) {
                var typeName = GetType(col.DataType, Math.Min(col.MaxLength, 4000));
                cmd += col.ColumnName + " " + typeName;
                if (col.AutoIncrement) {
                    cmd += " IDENTITY PRIMARY KEY";
                }
                // Adds a comma after every column except the last, e.g. three columns get commas
                // after the first two only.
                if (count < colCount - 1) {
                    cmd += ",";
                }
                count++;
            }
            cmd += ");";
            Trace(cmd);
            ExecuteCommand(cmd);
        }

        /// <summary>
        /// Returns the whole table renamed to name, or null if the fill produced no table. Only
        /// SqlCeException is wrapped; other exceptions pass up unchanged.
        /// </summary>
        public DataTable GetTableList(string name) {
            DataTable result = null;
            var data = new DataSet();
            var sqlStr = "SELECT * FROM " + name + ";";
            Trace(sqlStr);
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    using (var da = new SqlCeDataAdapter(sqlStr, conn as SqlCeConnection)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            result = data.Tables[0];
                            result.TableName = name;
                        }
                    }
                } catch (SqlCeException ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.ToString(), ex);
                }
            }
            return (result);
        }

        /// <summary>
        /// Builds SELECT sel FROM name and adds WHERE only when constraint is non-empty, e.g.
        /// ("Users", "Id,Name", "Id &gt; 5") gives SELECT Id,Name FROM Users WHERE Id &gt; 5.
        /// </summary>
        public override DataTable GetTableListSelect(string name, string sel, string constraint) {
            DataTable result = null;
            var data = new DataSet();
            var sqlStr = "SELECT " + sel + " FROM " + name;
            if (!string.IsNullOrEmpty(constraint)) {
                sqlStr += " WHERE " + constraint;
            }
            Trace(sqlStr);
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    using (var da = NewAdapter(sqlStr, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            result = data.Tables[0];
                            result.TableName = name;
                            // Detaching the result from its DataSet lets the caller add it to
                            // another DataSet, which a table still owned by one cannot join.
                            data.Tables.Remove(result);
                        }
                    }
                } catch (SqlCeException ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.ToString(), ex);
                }
            }
            return (result);
        }

        /// <summary>
        /// Looks up one row by a key compared as a quoted string. Empty cols means all columns, and
        /// a null id compares with ''. Returns the first match or null, and any failure becomes an
        /// FLInterfaceException.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, string id, string key, string cols) {
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    if (string.IsNullOrEmpty(cols))
                        cols = "*";
                    var data = new DataSet();
                    var sqlStr = "SELECT " + cols + " FROM " + tableName +
                                 " WHERE " + key + " = '" + (id ?? string.Empty).Replace("'", "''") + "';";
                    Trace(sqlStr);
                    using (var da = NewAdapter(sqlStr, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            var tab = data.Tables[0];
                            if (tab.Rows.Count > 0) {
                                return tab.Rows[0];
                            }
                        }
                    }
                } catch (Exception ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.ToString(), ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup with an unquoted numeric key, e.g. id 42 and key Id give ... WHERE Id = 42;.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, int id, string key) {
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    var data = new DataSet();
                    var sqlStr = "SELECT * FROM " + tableName + " WHERE " + key + " = " +
                                 id + ";";
                    Trace(sqlStr);
                    using (var da = NewAdapter(sqlStr, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            var tab = data.Tables[0];
                            if (tab.Rows.Count > 0) {
                                return tab.Rows[0];
                            }
                        }
                    }
                } catch (Exception ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.ToString(), ex);
                }
            }
            return null;
        }

        /// <summary>
        /// For DateTime columns, parses the value's text and replaces anything before _mDtMin with
        /// _mDtMin, e.g. DateTime.MinValue is raised to it. Values that don't parse, such as DBNull
        /// whose text is empty, and values of other types come back unchanged.
        /// </summary>
        private object Validate(Type t, object o) {
            DateTime val;
            if (t == typeof(DateTime) && DateTime.TryParse(o.ToString(), out val) && val < _mDtMin) {
                o = _mDtMin;
            }
            return o;
        }

        public void UpdateTableRows(DataTable table, DataRow row, string cond) {
            var s = "UPDATE " + table.TableName + " SET ";
            var count = 0;
            foreach (DataColumn col in table.Columns) {
                var name = col.ToString();
                if (!col.AutoIncrement) {
                    if (count > 0) {
                        s += ",";
                    }
                    s += name + "=@par" + count;
                    count++;
                }
            }
            s += " WHERE " + cond;
            Trace(s);
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    using (var cmd = (SqlCeCommand)NewCommand(s, conn)) {
                        count = 0;
                        foreach (DataColumn col in table.Columns) {
                            if (!col.AutoIncrement) {
                                var st = GetDbType(col.DataType);
                                // Each value passes through Validate, and its SqlDbType comes from
                                // GetDbType for the column's CLR type.
                                var p = new SqlCeParameter("@par" + count, st,
                                    0, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current,
                                    Validate(col.DataType, row[col.ColumnName]));
                                cmd.Parameters.Add(p);
                                count++;
                            }
                        }
                        // Runs on the connection opened above, through the IDbCommand overload.
                        ExecuteCommand(cmd);
                    }
                } catch (Exception ex) {
                    throw new FLInterfaceException(ex.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// Builds the condition from the row's key value as a quoted string, e.g. key Code and
        /// value A'1 give Code = 'A''1'.
        /// </summary>
        public void UpdateTableRow(DataTable table, DataRow row, string key) {
            var cond = key + " = '" + Convert.ToString(row[key]).Replace("'", "''") + "'";
            UpdateTableRows(table, row, cond);
        }

        /// <summary>
        /// Turns a value into SQL literal text by its exact runtime type. DateTime becomes a quoted
        /// yyyy-MM-dd HH:mm:ss string, and strings are quoted with single quotes doubled. Doubles
        /// use en-GB, so 3.5 stays 3.5 rather than the German 3,5, and anything else goes through
        /// ToString.
        /// </summary>
        private string Format(Type t, object o) {
            if (t == MDateTimeType) {
                var dateTime = (DateTime)o;
                var dt = dateTime.ToString("yyyy-MM-dd HH:mm:ss", MDateFormatterD);
                return "'" + dt + "'";
            }
            if (t == MStringType) {
                var s = o.ToString().Replace("'", "''");
                return "'" + s + "'";
            }

            if (t == MDoubleType) {
                return (Convert.ToDouble(o)).ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            }

            return o.ToString();
        }

        /// <summary>
        /// Two passes over the columns build the column list and the value list. Both skip DBNull
        /// values and auto-increment columns by index, so the two lists line up. E.g. Id auto, Name
        /// Bob and Age DBNull give INSERT INTO T (Name) VALUES ('Bob');.
        /// </summary>
        public void AddTableRow(DataRow row, DataTable table) {
            try {
                Trace("AddTableRow");
                var sqlStr = "INSERT INTO " + table.TableName + " (";
                var count = 0;
                var idx = 0;
                foreach (var o in table.Columns) {
                    var columnDesc = o.ToString();
                    if (row.ItemArray[idx].GetType() != typeof (DBNull) && !table.Columns[idx].AutoIncrement) {
                        if (count != 0) {
                            sqlStr += ",";
                        }
                        sqlStr += columnDesc;
                        count++;
                    }

                    idx++;
                }
                sqlStr += ") VALUES (";
                idx = 0;
                count = 0;
                foreach (var o in table.Columns) {
                    var obj = row.ItemArray[idx];
                    if (obj.GetType() != typeof (DBNull) && !table.Columns[idx].AutoIncrement) {
                        if (count != 0) {
                            sqlStr += ",";
                        }
                        sqlStr += Format(obj.GetType(), obj);
                        count++;
                    }
                    idx++;
                }
                sqlStr += ");";
                Trace(sqlStr);
                ExecuteCommand(sqlStr);
            } catch (SqlCeException ex) {
                // Only SqlCeException is swallowed here. ExecuteCommand(string) rethrows its
                // SqlCeException failures as FLInterfaceException, so those still reach the
                // caller.
                Trace(ex.ToString());
            }
        }

        /// <summary>
        /// sel carries the column list and FROM clause, order carries the full ORDER BY text, and a
        /// limit above 0 adds TOP. E.g. ("* FROM Log", "Level = 2", "ORDER BY Id DESC", 10) gives
        /// SELECT Top (10) * FROM Log WHERE Level = 2 ORDER BY Id DESC;.
        /// </summary>
        public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit) {
            var sqlStr = "SELECT ";
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    // The invariant locale keeps the filled table's string comparisons independent
                    // of the machine culture.
                    var data = new DataSet {Locale = System.Globalization.CultureInfo.InvariantCulture};
                    if (limit > 0)
                        sqlStr += "Top (" + limit.ToString(System.Globalization.CultureInfo.InvariantCulture) + ") ";
                    sqlStr += sel;
                    if (!string.IsNullOrEmpty(constraint)) {
                        sqlStr += " WHERE " + constraint;
                    }
                    if (!string.IsNullOrEmpty(order)) {
                        sqlStr += " " + order;
                    }
                    sqlStr += ";";
                    using (var da = NewAdapter(sqlStr, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            var result = data.Tables[0];
                            data.Tables.Remove(result);
                            return (result);
                        }
                    }
                } catch (Exception ex) {
                    Trace(ex.ToString());
                    // The exception carries the SQL text as far as it had been built.
                    throw new FLInterfaceException(ex.ToString(), sqlStr, ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts in the same way as the other AddTableRow, then re-reads the row by its key on
        /// the same connection. The caller's row is replaced with the first match, so values the
        /// database assigned, such as identities, become visible. The key is matched with LIKE, so
        /// % or _ in the value act as wildcards, and with no match the caller's row is left as it
        /// was.
        /// </summary>
        public void AddTableRow(ref DataRow row, DataTable table, string key, string val) {
            var s = "INSERT INTO " + table.TableName + " (";
            var i = 0;
            var c = 0;
            foreach (var o in table.Columns) {
                if (row.ItemArray[i].GetType() != typeof (DBNull)) {
                    var n = table.Columns[i].ToString();
                    Trace(n);
                    if (!table.Columns[i].AutoIncrement) {
                        if (c != 0) {
                            s += ",";
                        }
                        s += o.ToString();
                        c++;
                    }
                }
                i++;
            }
            s += ") VALUES (";
            i = 0;
            c = 0;
            // This pass walks ItemArray by index i and matches the column pass above as long as
            // both skip the same columns.
            foreach (var o3 in row.ItemArray) {
                if (o3.GetType() != typeof (DBNull) && !table.Columns[i].AutoIncrement) {
                    if (c != 0) {
                        s += ",";
                    }
                    s += Format(o3.GetType(), o3);
                    c++;
                }
                i++;
            }
            s += ");";
            using (var conn = NewConnection()) {
                try {
                    Trace(s);
                    Open(conn);
                    var cmd = NewCommand(s, conn);
                    ExecuteCommand(cmd);
                    var data = new DataSet();
                    s = "SELECT * FROM " + table.TableName + " tab WHERE tab." + key +
                        " LIKE '" + Convert.ToString(row[key]).Replace("'", "''") + "';";
                    Trace(s);
                    using (var da = NewAdapter(s, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            var tab = data.Tables[0];
                            if (tab.Rows.Count > 0) {
                                row = tab.Rows[0];
                            }
                        }
                    }
                } catch (Exception ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.Message, s, ex);
                }
            }
        }

        /// <summary>
        /// Runs sel as complete SQL and returns the first result table detached from its DataSet,
        /// or null if there is none.
        /// </summary>
        public override DataTable GetTableListSelect(string sel) {
            DataTable result = null;
            var data = new DataSet();
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    using (var da = NewAdapter(sel, conn)) {
                        da.Fill(data);
                        if (data.Tables.Count > 0) {
                            result = data.Tables[0];
                            data.Tables.Remove(result);
                        }
                    }
                } catch (Exception ex) {
                    TraceException(ex, "QUERY='" + sel + "' FAILED!");
                    throw new FLInterfaceException(ex.Message, sel, ex);
                }
            }
            return (result);
        }

        /// <summary>
        /// Creates the table only when TableExist reports it missing; the return value is 1 in both
        /// cases.
        /// </summary>
        public int CheckTableExist(DataTable table, bool autoId, string indexColumn, List<string> constraints) {
            if (!TableExist(table)) {
                CreateTable(table, autoId, indexColumn, constraints);
            }
            return 1;
        }

        /// <summary>
        /// True only when aliases are off and CheckExist succeeds. With UseAlias set, or when
        /// CheckExist throws FLInterfaceException, the result is false.
        /// </summary>
        public bool CheckUsable() {
            try {
               if (!UseAlias) {
                   CheckExist();
                   return true;
               }
            } catch (FLInterfaceException) {
            }
            return (false);
        }

        /// <summary>
        /// Creates an empty database file at DbName when none exists; any failure is wrapped
        /// together with the connection string.
        /// </summary>
        public override void CheckExist() {
            try {
                if (!System.IO.File.Exists(DbName)) {
                    var en = new SqlCeEngine(ConnectionString);
                    en.CreateDatabase();
                }
            } catch (Exception ex) {
                throw new FLInterfaceException("ConnectionString : <" + ConnectionString + ">" + Environment.NewLine +
                                               "Detail:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The caller must already have opened the command's connection.
        /// </summary>
        public override void ExecuteCommand(IDbCommand cmd) {
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Opens its own connection for each call and reports true on success. A SqlCeException
        /// becomes an FLInterfaceException with the command text; other exceptions pass up
        /// unchanged.
        /// </summary>
        public override bool ExecuteCommand(string cmdStr) {
            using (var conn = NewConnection()) {
                try {
                    Open(conn);
                    using (var cmd = NewCommand(cmdStr, conn)) {
                        ExecuteCommand(cmd);
                    }
                } catch (SqlCeException ex) {
                    Trace(ex.ToString());
                    throw new FLInterfaceException(ex.ToString(), cmdStr, ex);
                }
            }
            return (true);
        }


        /// <summary>
        /// The as cast gives null when conn is not a SqlCeConnection, and the command is then left
        /// without a connection.
        /// </summary>
        public override DbCommand NewCommand(string cmdStr, IDbConnection conn) {
            var sc = conn as SqlCeConnection;
            return new SqlCeCommand(cmdStr, sc);
        }

        /// <summary>
        /// Upgrades the database file through SqlCeEngine; failures are traced and wrapped.
        /// </summary>
        public override void Upgrade() {
            try {
                var en = new SqlCeEngine(ConnectionString);
                en.Upgrade();
            } catch (Exception ex) {
                Trace(ex.ToString());
                throw new FLInterfaceException(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// A call that passes a DbConnection-typed argument picks this overload over the
        /// IDbConnection override; both build the same command.
        /// </summary>
        public DbCommand NewCommand(string cmdStr, DbConnection conn) {
            var sc = conn as SqlCeConnection;
            return new SqlCeCommand(cmdStr, sc);
        }

        public override DbDataAdapter NewAdapter(string selStr, IDbConnection conn) {
            return new SqlCeDataAdapter(selStr, conn as SqlCeConnection);
        }

        /// <summary>
        /// Any command that is not a SqlCeCommand becomes null on the adapter.
        /// </summary>
        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd) {
            return new SqlCeDataAdapter {
                SelectCommand = (selCmd as SqlCeCommand),
                InsertCommand = (insCmd as SqlCeCommand),
                UpdateCommand = (updCmd as SqlCeCommand),
                DeleteCommand = (delCmd as SqlCeCommand)
            };
        }

        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn) {
            return new SqlCeParameter {DbType = t, ParameterName = parName, Size = size, SourceColumn = srcColumn};
        }
    }
}
