/*
 * Implements the provider for SQLite databases, using DbName as the SQLite data source. Nearly
 * every operation opens a fresh SQLiteConnection from ConnectionString, builds its SQL by string
 * concatenation, runs it and closes the connection; only the IDbCommand overload of ExecuteCommand
 * relies on a connection the caller has already opened. TypeDict maps CLR column types to a SQLite
 * type name and a DbType: CreateTable reads the names and UpdateTableRows reads the DbTypes. The
 * insert methods build the column list and the value list in two passes, both filtered by
 * CellValid, and render each value with Format. Errors are generally rethrown as
 * FLInterfaceException, and the IRalvizoProvider members simply forward to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using JALDERO.DB.IntfSQL;
using JALDERO.DB.Interface;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
// ReSharper disable IdentifierTypo

// ReSharper disable CommentTypo

namespace JALDERO.DB.IntfSQLite
{
    public class RalvizoProviderSqLite : RALVIZOProviderSQL, IDisposable, IRalvizoProvider
    {
        /// <summary>
        /// Pairs the type name written into CREATE TABLE with the DbType used for parameters.
        /// </summary>
        public class LiteDataType
        {
            public string Name { get; set; }
            public DbType Type { get; set; }
        }

        /// <summary>
        /// Keyed by DataColumn.DataType; looking up a type that is not registered, such as decimal
        /// or bool, throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<Type, LiteDataType> TypeDict = new Dictionary<Type, LiteDataType>();

        /// <summary>
        /// Lower bound used by Validate: parsed dates earlier than this are replaced by it.
        /// </summary>
        private readonly DateTime _mDtMin = new DateTime(1900, 1, 1);

        public RalvizoProviderSqLite(string dbName, string server, string username, string pw, bool useAlias) : base("SQLite", dbName, server, username, pw, useAlias)
        {
            // int and long both map to the SQLite name INT and differ only in their DbType; uint
            // maps to SMALLINT.
            TypeDict.Add(typeof(int), new LiteDataType { Name = "INT", Type = DbType.Int32 });
            TypeDict.Add(typeof(long), new LiteDataType { Name = "INT", Type = DbType.Int64 });
            TypeDict.Add(typeof(uint), new LiteDataType { Name = "SMALLINT", Type = DbType.UInt32 });
            TypeDict.Add(typeof(string), new LiteDataType { Name = "TEXT", Type = DbType.String });
            TypeDict.Add(typeof(DateTime), new LiteDataType { Name = "DATETIME", Type = DbType.DateTime });
            TypeDict.Add(typeof(double), new LiteDataType { Name = "REAL", Type = DbType.Double });
            TypeDict.Add(typeof(Byte[]), new LiteDataType { Name = "BLOB", Type = DbType.Object });
            TypeDict.Add(typeof(byte), new LiteDataType { Name = "TINYINT", Type = DbType.Byte });
        }

        public string Modulo(string op1, int op2)
        {
            // op1 is inserted verbatim; for example Modulo("x", 7) gives "MOD (x,7)".
            return "MOD (" + op1 + "," + op2.ToString() + ")";
        }

        /// <summary>
        /// Overridden with an empty body, so CheckUsable never sees a failure from this call.
        /// </summary>
        public override void CheckExist()
        {
        }

        public override string ConnectionString
        {
            get
            {
                // The database name is used directly as the SQLite data source, normally a file
                // path. Pooling is on, writes are synchronised in full mode and transactions
                // default to serializable.
                var builder = new SQLiteConnectionStringBuilder
                {
                    DataSource = DbName,
                    Pooling = true,
                    SyncMode = SynchronizationModes.Full,
                    DefaultIsolationLevel = IsolationLevel.Serializable
                };
                return builder.ToString();
            }
        }

        public override DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return new SQLiteDataAdapter(selStr, conn as SQLiteConnection);
        }

        /// <summary>
        /// Fills a DataSet inside a transaction that is committed after the read. It returns the
        /// first result table, or null when the query produced no result set. Failures are traced
        /// with the query text and rethrown as FLInterfaceException.
        /// </summary>
        public override DataTable GetTableListSelect(string sel)
        {
            DataTable tR = null;
            var ds = new DataSet();
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var tr = conn.BeginTransaction())
                    {
                        using (var a = NewAdapter(sel, conn))
                        {
                            a.Fill(ds);
                            if (ds.Tables.Count > 0)
                            {
                                tR = ds.Tables[0];
                                // Detaches the table from the temporary DataSet, because a
                                // DataTable that belongs to one DataSet cannot be added to another
                                // one.
                                ds.Tables.Remove(tR);
                            }
                        }
                        tr.Commit();
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    TraceException(e,"QUERY='" + sel + "' FAILED!");
                    throw new FLInterfaceException(e.Message, sel, e);
                }
            }
            return tR;
        }

        /// <summary>
        /// Runs on the command's own connection, so the caller must already have opened it.
        /// </summary>
        public override void ExecuteCommand(IDbCommand cmd)
        {
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns true on success; every failure throws, so false is never returned.
        /// </summary>
        public override bool ExecuteCommand(string cmdStr)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                        ExecuteCommand(cmd);
                    conn.Close();
                }
                catch (Exception e)
                {
                    Trace(e.ToString());
                    throw new FLInterfaceException(e.ToString(), cmdStr, e);
                }
            }
            return true;
        }

        public override IDbConnection NewConnection()
        {
            return new SQLiteConnection(ConnectionString);
        }

        /// <summary>
        /// Both NewCommand overloads cast the connection to SQLiteConnection; a connection of any
        /// other type becomes null through the as-cast.
        /// </summary>
        public DbCommand NewCommand(string cmdStr, DbConnection conn)
        {
            return new SQLiteCommand(cmdStr, conn as SQLiteConnection);
        }

        public override DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return new SQLiteCommand(cmdStr, conn as SQLiteConnection);
        }

        /// <summary>
        /// Matches with LIKE, so % and _ inside id work as wildcards. Only id is quote-escaped;
        /// tableName, key and cols are inserted verbatim. The method returns the first matching
        /// row, or null when nothing matches.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, string id, string key, string cols)
        {
            // SELECT * FROM SERVICEDefs WHERE ServiceDefId like 'xx';";
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    // An empty or null column list selects all columns.
                    if (String.IsNullOrEmpty(cols)) cols = "*";
                    var ds = new DataSet();
                    //                  SELECT col FROM [table] WHERE t1.name=t2.name;
                    String mStr = "SELECT " + cols + " FROM " + tableName + " WHERE " + key + " LIKE '" + EscapeLiteral(id) + "';";
                    Trace(mStr);
                    using (var adapter = NewAdapter(mStr, conn))
                    {
                        adapter.Fill(ds);
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            conn.Close();
                            return ds.Tables[0].Rows[0];
                        }
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    Trace(e.ToString());
                    throw new FLInterfaceException(e.ToString(),  e);
                }
            }
            return null;
        }


        /// <summary>
        /// Returns true only when UseAlias is false and CheckExist does not throw
        /// FLInterfaceException; with aliases in use it always returns false.
        /// </summary>
        public bool CheckUsable()
        {
            // Check whether connection works
            try
            {
                if (!UseAlias)
                {
                    CheckExist();
                    return true;
                }
            }
            catch (FLInterfaceException)
            {
            }
            return false;
        }


        public override bool TableExist(string name)
        {
            // Looks the name up in SQLite's sqlite_master catalogue, restricted to entries of type
            // table, so views and indexes with the same name do not count.
            var mSelStr = "SELECT name FROM sqlite_master WHERE type = 'table' AND name = '" + EscapeLiteral(name) + "';";
            var t = GetTableListSelect(mSelStr);
            return t.Rows.Count > 0;
        }

        /// <summary>
        /// Uses the DataTable overload of TableExist and creates the table only when it is absent.
        /// The result is always 1.
        /// </summary>
        public int CheckTableExist(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            if (!TableExist(t))
                CreateTable(t, autoId, indexColumn, constraints);
            return 1;
        }

        /// <summary>
        /// DateTime values become quoted 'yyyy-MM-dd HH:mm:ss' text and strings are quoted with
        /// their single quotes doubled. Doubles are written with the en-GB culture so the decimal
        /// separator is a point, for example 3.5 rather than 3,5. Every other type is written
        /// unquoted through ToString, so an int 42 becomes 42.
        /// </summary>
        private string Format(Type t, object o)
        {
            if (t == MDateTimeType)
            {
                var mDt = (DateTime)o;
                var s = mDt.ToString("yyyy-MM-dd HH:mm:ss", MDateFormatterD);
                return "'" + s + "'";
            }
            if (t == MStringType)
            {
                var s = o.ToString().Replace("'", "''");
                return "'" + s + "'";
            }
            if (t == MDoubleType)
            {
                return Convert.ToDouble(o).ToString(CultureInfo.CreateSpecificCulture("en-GB"));
            }
            return o.ToString();
        }

        /// <summary>
        /// Inserts the row, then reads it back by key and, when the read finds a match, replaces
        /// the caller's row reference with the stored row. That hands values the database filled
        /// in, such as autoincrement ids, back to the caller. Autoincrement columns are left out of
        /// the INSERT.
        /// </summary>
        public void AddTableRow(ref DataRow row, DataTable table, string key, string val)
        {
            //INSERT INTO SERVICE (ServiceDefId,a,b,gg, d) VALUES ('vvv', 'alter', 44, 'fg','fd');
            var mStr = "INSERT INTO " + table.TableName + " (";
            var index = 0;
            var i = 0;
            foreach (var coll in table.Columns)
            {
                // The column list and the value list must skip exactly the same columns, DBNull
                // cells, BLOB columns and autoincrement columns, or the values end up under the
                // wrong columns.
                if (CellValid(coll, row.ItemArray[index]))
                {
                    var s = table.Columns[index].ToString();
                    Trace(s);
                    if (!table.Columns[index].AutoIncrement)
                    {
                        if (i != 0)
                        {
                            mStr += ",";
                        }
                        mStr += coll.ToString();
                        i++;
                    }
                }
                index++;
            }
            mStr += ") VALUES (";
            index = 0;
            i = 0;
            foreach (var o in row.ItemArray)
            {
                // This condition has to stay identical to the one used for the column list,
                // CellValid plus the AutoIncrement check, so that the n-th value lines up with the
                // n-th column name.
                if (CellValid(table.Columns[index], o) && !table.Columns[index].AutoIncrement)
                {
                    if (i != 0) mStr += ",";
                    // The format is chosen from the runtime type of the value and not from the
                    // column's declared DataType.
                    mStr += Format(o.GetType(), o);
                    i++;
                }
                index++;
            }
            mStr += ");";

            using (var conn = NewConnection())
            {
                try
                {
                    Trace(mStr);
                    conn.Open();
                    var c = NewCommand(mStr, conn);
                    // The insert and the read-back share this one open connection.
                    ExecuteCommand(c);
                    var ds = new DataSet();
                    // The read-back matches the key with LIKE on its quote-escaped value; when no
                    // row matches, the caller's row stays unchanged.
                    mStr = "SELECT * FROM " + table.TableName + " tab WHERE tab." + key + " LIKE '" + EscapeLiteral(row[key]) + "';";
                    Trace(mStr);
                    using (var adapter = NewAdapter(mStr, conn))
                    {
                        adapter.Fill(ds);
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            row = ds.Tables[0].Rows[0];
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    Trace(e.ToString());
                    // mStr holds whichever statement was built last, the INSERT or the read-back
                    // SELECT, so the exception reports that one.
                    throw new FLInterfaceException(e.Message, mStr, e);
                }
            }
        }

        /// <summary>
        /// Unlike the ref overload, this one does not skip autoincrement columns and does not read
        /// the row back. It sends the statement through ExecuteCommand(string), which opens its own
        /// connection.
        /// </summary>
        public void AddTableRow(DataRow row, DataTable table)
        {
            try
            {
                Trace("AddTableRow");
                var mStr = "INSERT INTO " + table.TableName + " (";
                var index = 0;
                var i = 0;
                foreach (var coll in table.Columns)
                {
                    var s = coll.ToString();
                    if (CellValid(coll, row.ItemArray[index]))
                    {
                        if (i != 0) mStr += ",";
                        mStr += s;
                        i++;
                    }
                    index++;
                }
                mStr += ") VALUES (";
                index = 0;
                i = 0;
                foreach (var coll in table.Columns)
                {
                    var o = row.ItemArray[index];
                    if (CellValid(coll, o))
                    {
                        if (i != 0) mStr += ",";
                        mStr += Format(o.GetType(), o);
                        i++;
                    }
                    index++;
                }
                mStr += ");";
                Trace(mStr);
                // ExecuteCommand rethrows failures as FLInterfaceException, which the SqlException
                // handler below does not catch, so they reach the caller.
                ExecuteCommand(mStr);
            }
            catch (SqlException e)
            {
                Trace(e.ToString());
            }
        }

        /// <summary>
        /// Only DateTime values are changed: a value whose text parses to a date earlier than
        /// _mDtMin is replaced by _mDtMin. Values that do not parse, and values of any other type,
        /// are returned as they are.
        /// </summary>
        private object Validate(Type t, object o)
        {
            if (t == typeof(DateTime))
            {
                DateTime mDt;
                if (DateTime.TryParse(o.ToString(), out mDt) && mDt < _mDtMin)
                    o = _mDtMin;
            }
            return o;
        }

        public DbType LiteDbType(Type t)
        {
            // Throws KeyNotFoundException for types that TypeDict does not hold.
            return TypeDict[t].Type;
        }

        private bool IntType(Type t)
        {
            return (t == typeof(int));
        }

        /// <summary>
        /// True for int columns whose name ends in an upper-case "ID", or whose name is exactly
        /// "TableDefId". For example, "UserID" matches but "UserId" does not, because the check is
        /// case-sensitive.
        /// </summary>
        private bool IsLoadTable(DataColumn c)
        {
            var l = new[] { "TableDefId" };
            var _len = c.ColumnName.Length;
            var b1 = ((_len > 1) && (c.ColumnName[_len - 1] == 'D') && (c.ColumnName[_len - 2] == 'I'));
            var b2 = l.Contains(c.ColumnName);
            return (IntType(c.DataType) && (b1 || b2));
        }

        public string LiteDbTypeName(DataColumn c)
        {
            var t = TypeDict[c.DataType];
            var b = IsLoadTable(c);
            // A column that is both Unique and AutoIncrement is declared INTEGER, because SQLite
            // accepts AUTOINCREMENT only on an INTEGER PRIMARY KEY. Every other column gets its
            // TypeDict name.
            return (!c.Unique || !c.AutoIncrement) ? t.Name : "INTEGER";
        }

        public void UpdateTableRows(DataTable table, DataRow row, string cond)
        {
            var mStr = "UPDATE " + table.TableName + " SET ";
            var i = 0;
            foreach (DataColumn c in table.Columns)
            {
                var s = c.ToString();
                if (!c.AutoIncrement)
                {
                    if (i > 0)
                        mStr += ",";
                    mStr = mStr + s + "=@par" + i;
                    i++;
                }
            }
            mStr += " WHERE " + cond;
            Trace(mStr);
            using (var conn = NewConnection())
            {
                try
                {
                    
                    conn.Open();
                    using (var cmd = (SQLiteCommand)NewCommand(mStr, conn))
                    {
                        i = 0;
                        // Must skip exactly the same columns as the SET loop above, so that @parN
                        // binds to the column that was numbered N.
                        foreach (DataColumn c in table.Columns)
                        {
                            if (!c.AutoIncrement)
                            {
                                // The lookup throws KeyNotFoundException for a column type missing
                                // from TypeDict, which aborts the update before the statement
                                // runs.
                                var b = LiteDbType(c.DataType);
                                cmd.Parameters.AddWithValue("@par" + i, row[c.ColumnName]);
                                i++;
                            }
                        }
                        ExecuteCommand(cmd);
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString(), e);
                }
            }
        }

        public void UpdateTableRow(DataTable table, DataRow row, string key)
        {
            // The key is compared as a quoted string literal with its quotes doubled, for example
            // Name = 'O''Brien'.
            var cond = key + " = '" + EscapeLiteral(row[key]) + "'";
            UpdateTableRows(table, row, cond);
        }

        public override bool ColumnExists(string tableName, string columnName)
        {
            using (var conn = NewConnection())
            {
                conn.Open();

                var sqlCmd = "PRAGMA table_info("+tableName+")";
                var c = NewCommand(sqlCmd, conn);
                var reader = c.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var i = reader.GetInt32(0);
                        if (reader.GetString(1) == columnName)
                        {
                            conn.Close();
                            return true;
                        }
                    }
                }
                conn.Close();
            }
            return false;
        }

        /// <summary>
        /// Declares every column with LiteDbTypeName and makes the last Unique column the primary
        /// key. For example, columns Id (unique, autoincrement) and Name give "CREATE TABLE T (Id
        /// INTEGER,Name TEXT,PRIMARY KEY(Id AUTOINCREMENT));".
        /// </summary>
        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            var nofCols = t.Columns.Count;
            var mStr = "CREATE TABLE " + t.TableName + " (";
            var i = 0;
            DataColumn vUniqueCol = null;
            foreach (DataColumn c in t.Columns)
            {
                if (c.Unique)
                {
                    // When several columns are Unique, each one overwrites the last, so only the
                    // final one becomes the primary key.
                    vUniqueCol = c;
                }
                var z = LiteDbTypeName(c);
                mStr = mStr + c.ColumnName + " " + z;
                // A comma follows every column except the last one; the last gets a comma too once
                // a unique column has been seen, so that the PRIMARY KEY clause can follow it.
                if (i < nofCols - 1 || vUniqueCol != null)
                    mStr += ",";
                i++;
            }
            if (vUniqueCol != null)
            {
                mStr = mStr + "PRIMARY KEY(" + vUniqueCol.ColumnName;
                if (vUniqueCol.AutoIncrement) mStr+= " AUTOINCREMENT";
                mStr += ")";
            } 
            mStr += ");";
            Trace(mStr);
            ExecuteCommand(mStr);
        }


        public DataRow FindTableRowToId(string tableName, int id, string key)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var ds = new DataSet();
                    //                  SELECT col FROM [table] WHERE t1.name=t2.name;
                    var mStr = "SELECT * FROM " + tableName + " WHERE " + key + " = " + id + ";";
                    Trace(mStr);
                    using (var adapter = NewAdapter(mStr, conn))
                    {
                        adapter.Fill(ds);
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            conn.Close();
                            return ds.Tables[0].Rows[0];
                        }
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    Trace(e.ToString());
                    throw new FLInterfaceException(e.ToString(),  e);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds "SELECT sel [WHERE constraint] [order] [Limit n];", so sel must contain its own
        /// FROM part and order must contain its own ORDER BY keyword. A limit of zero or less adds
        /// no limit. For example, "* FROM T", "a=1", "ORDER BY a" and 5 give "SELECT * FROM T WHERE
        /// a=1 ORDER BY a Limit 5 ;".
        /// </summary>
        public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
        {

            var mSelStr = "SELECT ";
            try
            {
                mSelStr += sel;
                if (!String.IsNullOrEmpty(constraint)) mSelStr += " WHERE " + constraint;
                if (!String.IsNullOrEmpty(order)) mSelStr += " " + order;
                if (limit > 0) mSelStr += " Limit " + limit.ToString(CultureInfo.InvariantCulture) + " ";
                mSelStr += ";";
                return GetTableListSelect(mSelStr);
            }
            catch (Exception e)
            {
                throw new FLInterfaceException(e.ToString(), mSelStr, e);
            }
        }

        /// <summary>
        /// Unlike the single-argument overload, this one runs without a transaction and renames the
        /// result table to the name of the queried table.
        /// </summary>
        public override DataTable GetTableListSelect(string name, string sel, string constraint)
        {
            DataTable tR = null;
            var ds = new DataSet();
            //"SELECT col FROM [table] WHERE t1.name=t2.name;"
            var mSelStr = "SELECT " + sel + " FROM " + name;
            if (!String.IsNullOrEmpty(constraint)) mSelStr += " WHERE " + constraint;
            Trace(mSelStr);
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var adapter = NewAdapter(mSelStr, conn))
                    {
                        adapter.Fill(ds);
                        if (ds.Tables.Count > 0)
                        {
                            tR = ds.Tables[0];
                            tR.TableName = name;
                            ds.Tables.Remove(tR);
                        }
                    }
                    conn.Close();
                }
                catch (SqlException e)
                {
                    Trace(e.ToString());
                    throw new FLInterfaceException(e.ToString(), e);
                }
            }
            return tR;
        }

        public DataTable GetFirstTableRow(string tableName)
        {
            // Orders by SQLite's implicit ROWID, so the result is a table holding at most the
            // earliest-inserted row.
            var selStr = "SELECT * FROM " + tableName + " ORDER BY ROWID ASC LIMIT 1";
            return GetTableListSelect(selStr);
        }

        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd)
        {
            // Commands that are not SQLiteCommand instances become null through the as-casts,
            // which leaves that adapter operation unset.
            var a = new SQLiteDataAdapter()
            {
                SelectCommand = selCmd as SQLiteCommand,
                InsertCommand = insCmd as SQLiteCommand,
                UpdateCommand = updCmd as SQLiteCommand,
                DeleteCommand = delCmd as SQLiteCommand
            };
            return a;
        }

        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn)
        {
            var p = new SQLiteParameter
            {
                DbType = t,
                ParameterName = parName,
                Size = size,
                SourceColumn = srcColumn
            };
            return p;
        }

        public string Upper { get; }

        /// <summary>
        /// False for anything that is not a DataColumn, for byte[] (BLOB) columns and for DBNull
        /// cells, so those never appear in an INSERT.
        /// </summary>
        private bool CellValid(object col, object o)
        {
            var c = col as DataColumn;
            if (c != null)
            {
                if (c.DataType == typeof(Byte[])) return false;
                return (o.GetType() != typeof(DBNull));
            }
            return false;
        }

        /// <summary>
        /// Inserts every row of every table in the DataSet over one shared connection without a
        /// transaction, so rows written before a failure stay in the database. Autoincrement
        /// columns are not skipped here.
        /// </summary>
        public override void AddTables(DataSet s)
        {
            //INSERT INTO SERVICE (ServiceDefId,a,b,gg, d) VALUES ('vvv', 'alter', 44, 'fg','fd');
            using (var conn = NewConnection())
            {
                // Counts all rows across all tables and uses that total as the progress maximum.
                var tableParts = s.Tables.Cast<DataTable>().SelectMany(table => table.Rows.Cast<DataRow>(), (table, row) => row).Count();

                SetProgressMaxStep(tableParts);
                try
                {
                    conn.Open();

                    var mStr = "";
                    try
                    {
                        foreach (DataTable table in s.Tables)
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                // Reports the current value of the shared counter and then
                                // increments it; the counter is not reset here, so its starting
                                // value depends on earlier use.
                                SetProgressStep(MProcessStep++);
                                mStr = "INSERT INTO " + table.TableName + " (";
                                var index = 0;
                                var i = 0;
                                foreach (var coll in table.Columns)
                                {
                                    var o = row.ItemArray[index];
                                    if (CellValid(coll, o))
                                    {
                                        var s0 = table.Columns[index].ToString();
                                        if (i != 0)
                                        {
                                            mStr += ",";
                                        }
                                        mStr += coll.ToString();
                                        i++;
                                    }
                                    index++;
                                }
                                mStr += ") VALUES (";
                                index = 0;
                                i = 0;
                                foreach (var coll in table.Columns)
                                {
                                    var o = row.ItemArray[index];
                                    if (CellValid(coll, o))
                                    {
                                        var s1 = table.Columns[index].ToString();
                                        if (i != 0) mStr += ",";
                                        mStr += Format(o.GetType(), o);
                                        i++;
                                    }
                                    index++;
                                }
                                mStr += ");";
                                Trace(mStr);
                                using (var cmd = NewCommand(mStr, conn))
                                {
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        throw new FLInterfaceException(e.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Failures that were already wrapped by the inner handler are wrapped a second
                    // time here.
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }


        #region IDbProvider
        /// <summary>
        /// The explicit interface members forward to the base class, so callers holding
        /// IRalvizoProvider reach the same state as callers holding the class.
        /// </summary>
        event Progress IRalvizoProvider.ProgressStep
        {
            add { base.ProgressStep += value; }
            remove { base.ProgressStep -= value; }
        }

        event ProgressMax IRalvizoProvider.ProgressMaxStep
        {
            add { base.ProgressMaxStep += value; }
            remove { base.ProgressMaxStep -= value; }
        }

        void IRalvizoProvider.Open()
        {
            // The explicit members from here on forward to the inherited members of the same name.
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

        void IRalvizoProvider.AddTableColumn(string collName, ItemType col)
        {
            AddTableColumn(collName, col);
        }

        int IRalvizoProvider.Port
        {
            get { return Port; }
            set { Port = value; }
        }

        string IRalvizoProvider.DbName => DbName;

        /// <summary>
        /// The interface exposes Password, DbName, Name and UserName read-only, while Port, DbMode
        /// and the other settings can be written as well.
        /// </summary>
        string IRalvizoProvider.Password => Password;

        string IRalvizoProvider.Name => Name;

        string IRalvizoProvider.ServerPublicName
        {
            get { return base.ServerPublicName; }
            set { base.ServerPublicName = value; }
        }

        string IRalvizoProvider.ServiceName
        {
            get { return base.ServiceName; }
            set { base.ServiceName = value; }
        }

        string IRalvizoProvider.FolderPath
        {
            get { return FolderPath; }
            set { FolderPath = value; }
        }

        int IRalvizoProvider.DbMode
        {
            get { return DbMode; }
            set { DbMode = value; }
        }

        string IRalvizoProvider.UserName => UserName;

        int IRalvizoProvider.SyncPort
        {
            get { return SyncPort; }
            set { SyncPort = value; }
        }

        bool IRalvizoProvider.CheckFoldersToServer
        {
            get { return CheckFoldersToServer; }
            set { CheckFoldersToServer = value; }
        }

        bool IRalvizoProvider.Pooling
        {
            get { return Pooling; }
            set { Pooling = value; }
        }

        bool IRalvizoProvider.UseAlias => UseAlias;

        bool IRalvizoProvider.IntegratedSecurity
        {
            get { return IntegratedSecurity; }
            set { IntegratedSecurity = value; }
        }

        void IRalvizoProvider.TraceStart()
        {
            // The trace calls forward one-to-one, so tracing started through the interface is the
            // same tracing that the class's Trace calls write to.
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

        #endregion IDbProvider
    }

}
