/*
 * Provides the MySQL version of the provider by building MySQL connection strings from the
 * inherited server, user, password, port and pooling settings and running SQL through MySql.Data.
 * Data methods either open a fresh connection from NewConnection inside a using block or give
 * ConnectionString to a MySqlDataAdapter, so no connection is shared between calls. SQL text is
 * built by joining the caller's table, column and condition strings. Row values travel as ?parN or
 * ?id parameters. Most methods rethrow failures as FLInterfaceException, usually carrying the
 * password-free connection string and the SQL text. The explicit IRalvizoProvider members forward
 * to the inherited members of the same name.
 */
using JALDERO.DB.Interface;
using JALDERO.DB.IntfSQLBase;
using System;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Globalization;

namespace JALDERO.DB.IntfMySql
{
    /// <summary>
    /// Overrides the null-returning or empty virtuals of RALVIZOProviderSQLBase with MySQL
    /// versions.
    /// </summary>
    public class RalvizoProviderMySql : RALVIZOProviderSQLBase, IRalvizoProvider
    {
        /// <summary>
        /// Transaction that commands made by the IDbConnection overload of NewCommand join; Commit
        /// and Rollback end it and clear it.
        /// </summary>
        private IDbTransaction _mTransaction;
        /// <summary>
        /// A writable en-GB format object built with useUserOverride false, so local user settings
        /// on the machine do not change it; Format passes it when writing DATETIME literals.
        /// </summary>
        private readonly DateTimeFormatInfo _mDateFormatterE = new CultureInfo("en-GB", false).DateTimeFormat;

        

        //------------------------------------------------------------------- public methods ------------------------------------------------------------------
        public RalvizoProviderMySql(string dbName, string server, string userName, string pw, bool useAlias) : 
            base("MySQL", dbName, server, userName, pw, useAlias)
        {
            // Registers a MySQL column type name for each supported CLR type: uint shares INTEGER
            // with int, and byte arrays map to LONGBLOB.
            MDict.Add(typeof(int), new FlDataType {Name="INTEGER"});
            MDict.Add(typeof(uint), new FlDataType { Name = "INTEGER" });
            MDict.Add(typeof(string), new FlDataType {Name = "VARCHAR(XXX)"});
            MDict.Add(typeof(long), new FlDataType {Name = "BIGINT"});
            MDict.Add(typeof(DateTime), new FlDataType {Name = "DATETIME"});
            MDict.Add(typeof(double), new FlDataType {Name = "DOUBLE"});
            MDict.Add(typeof(byte[]), new FlDataType { Name = "LONGBLOB" });

            _mDateFormatterE.ShortDatePattern = "YYYY-MM-DD";
            _mDateFormatterE.DateSeparator = "/";
            _mDateFormatterE.ShortTimePattern = "HH-mm-ss";

            // Pooling is on by default and is copied into both connection strings, so a change
            // through IRalvizoProvider.Pooling only affects connections created afterwards.
            Pooling = true;
        }

        //---------------------------------------------------------------------------------------------------------------------------------------------------------
        #region overrides for MySQL

        public string ConnectionStringWithoutDb
        {
            get
            {
                string dbName = DbName;
                // Holds the same settings as ConnectionString but without a Database key and with
                // SSL turned off, so CheckExist can connect before the schema itself exists.
                var mbuild = new MySqlConnectionStringBuilder {CharacterSet = "utf8",
                                                        UserID = UserName, 
                                                        Server = ServerName,
                                                        Password = Password,
                                                        Port = (uint)Port};
                mbuild.Pooling = Pooling;
                mbuild.SslMode = MySqlSslMode.None;
                return mbuild.ToString();
            }
        }

        public override string ConnectionString
        {
            get
            {
                string dbName = DbName;
                // Rebuilt on every read, so changes to Port or the credentials reach only
                // connections created afterwards; SslMode is left at the builder default here, and
                // Port is cast to uint for the builder.
                var mbuild = new MySqlConnectionStringBuilder
                {
                    CharacterSet = "utf8",
                    UserID = UserName,
                    Server = ServerName,
                    Password = Password,
                    Database = dbName,
                    Port = (uint)Port
                };
                mbuild.Pooling = Pooling;
                return mbuild.ToString();
            }
        }


        public string Upper => "UPPER";

        public string Modulo(string op1, int op2)
        {
            // Returns SQL text, not a value: Modulo("a.Id", 3) gives MOD(a.Id,3), with op1
            // inserted as written, so it must already be a valid expression.
            return "MOD(" + op1 + "," + op2 + ")";
        }


        public DataTable GetFirstTableRow(string tableName)
        {
            // Goes through the three-argument overload, giving SELECT * FROM t WHERE ID>1 LIMIT 0,
            // 1, which returns at most one row whose ID is above 1, in the server's order.
            return GetTableListSelect(tableName, "*", "ID>1 LIMIT 0, 1");
        }

        //-----------------------------------------------------------------------------------
        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            int col = t.Columns.Count;
            
            // For columns Id and Name with autoId set this builds CREATE TABLE IF NOT EXISTS T (Id
            // <type> AUTO_INCREMENT,Name <type>,PRIMARY KEY (Id)) DEFAULT CHARSET=utf8; where each
            // <type> comes from GetType; an existing table is left unchanged even if its columns
            // differ.
            string cmds = "CREATE TABLE IF NOT EXISTS " + t.TableName + " (";
            int i = 0;
            foreach (DataColumn c in t.Columns)
            {
                var rt = GetType(c.DataType, c.MaxLength);

                cmds += c.ColumnName + " " + rt;
                // A column named Id, in any letter case, is given AUTO_INCREMENT when autoId is set.
                // MySQL requires such a column to be a key, which the PRIMARY KEY (Id) clause
                // below supplies.
                if (autoId && string.Compare(c.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) == 0)
                   cmds += " AUTO_INCREMENT";

                if (i < (col - 1))
                    cmds += ",";
                i++;
            }
            // Appended whenever autoId is set, so the table must then have a column named Id or
            // the server rejects the statement.
            if (autoId)
                cmds += ",PRIMARY KEY (Id)";
            cmds += ") DEFAULT CHARSET=utf8;";
            Trace(cmds);
            // Failures come back as FLInterfaceException from ExecuteCommand.
            ExecuteCommand(cmds);
        }

        public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
        {
            // Here sel must carry the FROM clause and order its own keyword: sel "* FROM t",
            // constraint "a=1", order "ORDER BY a", limit 5 give SELECT * FROM t WHERE a=1 ORDER
            // BY a Limit 5 ;.
            string cmds = "SELECT ";
            DataTable dbT = new DataTable { Locale = CultureInfo.InvariantCulture };
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    cmds += sel;
                    if (!string.IsNullOrEmpty(constraint))
                        cmds += " WHERE " + constraint;

                    if (!string.IsNullOrEmpty(order))
                        cmds += " " + order;
                    // A limit of zero or below adds no LIMIT clause.
                    if (limit > 0)
                        cmds += " Limit " + limit.ToString(CultureInfo.InvariantCulture) + " ";
                    cmds += ";";
                    using (MySqlDataAdapter dbA = new MySqlDataAdapter(cmds, conn as MySqlConnection))
                    {
                        // Fill uses the connection opened above and leaves it open; the outer
                        // using closes it.
                        dbA.Fill(dbT);
                    }
                }
                catch (MySqlException ex)
                {
                    // The connection string, without the password, is copied into the
                    // exception message.
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", cmds, ex);
                }
            }
            return dbT;
        }
        //-------------------------------------------------------------------------------
        public override DataTable GetTableListSelect(string name, string sel, string constraint)
        {
            DataTable dbT = new DataTable { TableName = name, Locale = CultureInfo.InvariantCulture };
            try
            {
                // Unlike the four-argument overload, this one adds FROM itself, so sel holds only
                // the column list, such as "*".
                string cmds = "SELECT " + sel + " FROM " + name;
                if (!string.IsNullOrEmpty(constraint))
                    cmds += " WHERE " + constraint;
                Trace(cmds);

                // Built from a connection string, the adapter opens and closes its own connection
                // inside Fill; any exception becomes FLInterfaceException carrying only
                // ex.ToString().
                MySqlDataAdapter ad = new MySqlDataAdapter(cmds, ConnectionString);
                ad.Fill(dbT);
                ad.Dispose();
            }
            catch (Exception ex)
            {
                throw new FLInterfaceException(ex.ToString());
            }
            return dbT;
        }

        //-------------------------------------------------------------------------------
        public DataRow FindTableRowToId(string tableName, string id, string key, string cols)
        {
            string dbName = DbName;
            DataTable table = new DataTable { Locale = CultureInfo.InvariantCulture };
            if (string.IsNullOrEmpty(cols))
                cols = "*";
            // The table name is prefixed with DbName, so the lookup stays in the configured
            // schema; only the id value is a parameter, while key and cols are inserted as given.
            string cmds = "SELECT " + cols + " FROM " + dbName + "." + tableName + " WHERE " + key + " = ?id;";
            Trace(cmds);
            try
            {
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmds, ConnectionString))
                {
                    adapter.SelectCommand.Parameters.AddWithValue("?id", id);
                    adapter.Fill(table);
                    // FillSchema after Fill adds source metadata such as the primary key and
                    // column lengths to the already filled table, so the returned row carries that
                    // schema.
                    adapter.FillSchema(table, SchemaType.Source);
                }
                // With several matches only the first is returned; with none the method returns
                // null.
                if (table.Rows.Count > 0)
                    return table.Rows[0];
            }
            catch (Exception ex)
            {
                throw new FLInterfaceException("error accessing database", ex);
            }
            return null;
        }
        public DataRow FindTableRowToId(string tableName, int id, string key)
        {
            // Formats the id with the invariant culture and selects all columns.
            return FindTableRowToId(tableName, id.ToString(CultureInfo.InvariantCulture), key, "*");
        }

        //-------------------------------------------------------------------------------
        public DataRow FindTableRowToIndex(DataTable table, int index)
        {
            using (DbConnection conn = NewConnection())
            {
                try
                {

                    conn.Open();
                    DataTable dt = new DataTable { Locale = CultureInfo.InvariantCulture };
                    // Reads the whole table and picks a row by zero-based position in the order
                    // the server returns; an index past the end returns null.
                    string cmds = "SELECT * FROM " + table.TableName;
                    Trace(cmds);
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmds, conn as MySqlConnection))
                    {
                        da.Fill(dt);
                    }
                    // A negative index passes this test, and the Rows lookup then throws inside
                    // the try, so it surfaces as FLInterfaceException.
                    if ((dt.Rows.Count > 0) && (index < dt.Rows.Count))
                        return dt.Rows[index];
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
            return null;
        }

        public void UpdateTableRows(DataTable table, DataRow row, string cond)
        {
            // With columns Id, Name and Age this builds UPDATE T SET Name=?par0,Age=?par1 WHERE
            // cond, because the Id column, in any letter case, is never written.
            string cmds = "UPDATE " + table.TableName + " SET ";
            int i = 0;
            foreach (var o in table.Columns)
            {
                var c = (DataColumn)o;
                string colStr = o.ToString();
                if (string.Compare(c.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;
                if (i > 0)
                    cmds += ",";
                cmds = cmds + colStr + "=?par" + i.ToString(CultureInfo.InvariantCulture);
                i++;
            }
            cmds = cmds + " WHERE " + cond;
            Trace(cmds);
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (MySqlCommand sqlCommand = NewCommand(cmds, conn) as MySqlCommand)
                    {
                        if (sqlCommand != null)
                        {
                            i = 0;
                            foreach (DataColumn col in table.Columns)
                            {
                                // Skipping Id the same way as the first loop keeps each ?parN
                                // bound to the column it was named for.
                                if (string.Compare(col.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) == 0)
                                    continue;
                                string par = "?par" + i.ToString(CultureInfo.InvariantCulture);
                                // Values are read from row by column name, so row must have every
                                // non-Id column of table.
                                sqlCommand.Parameters.AddWithValue(par, row[col.ColumnName]);
                                i++;
                            }
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
        }
        public void UpdateTableRow(DataTable table, DataRow row, string key)
        {
            // The key value is escaped with MySqlHelper.EscapeString and put in single quotes,
            // giving a condition such as Code = '<escaped value>'.
            string cond = key + " = '" + EscapeValue(row[key]) + "'";
            UpdateTableRows(table, row, cond);
        }

        private string ConnectionStringForMessage()
        {
            // Rebuilds the connection string and drops the password key, so error messages do not
            // carry the password.
            var mbuild = new MySqlConnectionStringBuilder(ConnectionString);
            mbuild.Remove("password");
            return mbuild.ToString();
        }

        private static string EscapeValue(object value)
        {
            // Convert.ToString turns null into an empty string before escaping.
            return MySqlHelper.EscapeString(Convert.ToString(value));
        }

        /// <summary>
        /// Turns a value into SQL literal text: DATETIME values become quoted yyyy-MM-dd HH:mm:ss
        /// strings, strings are cut and quoted, and any other type is written with ToString
        /// unquoted.
        /// </summary>
        private string Format(Type t, object o, int maxLength)
        {
            if (t == MDateTimeType)
            {
                // The input is parsed with the current culture; only the output uses the fixed
                // pattern.
                DateTime dt = DateTime.Parse(o.ToString());
                string val = dt.ToString("yyyy-MM-dd HH:mm:ss", _mDateFormatterE);
                return "'" + val + "'";
            }
            if (t == MStringType)
            {
                // A maxLength of 0 or below falls back to 255, so a 300-character string is cut to
                // 255 before its quotes are doubled, and the doubling can make the literal longer
                // than that.
                int max = (maxLength > 0) ? maxLength : 255;
                if (o.ToString().Length > max)
                    o = o.ToString().Substring(0, max);
                o = o.ToString().Replace("'", "''");
                return "'" + o + "'";
            }
            return o.ToString();
        }

        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            // SetColumnSize("T", "Name", 100) gives ALTER TABLE T CHANGE COLUMN Name Name
            // VARCHAR(100) NULL DEFAULT NULL, which also makes the column nullable with a NULL
            // default; errors propagate without wrapping.
            string cmdStr = "ALTER TABLE " + tableName + " CHANGE COLUMN " + columnName + " " + columnName + " VARCHAR(" + size + ") NULL DEFAULT NULL";
            using (DbConnection conn = NewConnection())
            {
                conn.Open();
                using (var cmd = (MySqlCommand)NewCommand(cmdStr, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
        //-------------------------------------------------------------------------------
        public void AddTableRow(DataRow row, DataTable table)
        {
            Trace("addTableRow");
            string cmd;
            // Inserts by position with no column list, so the row must supply a value for every
            // table column, Id included, in the table's column order; three columns give VALUES
            // (?par0,?par1,?par2).
            cmd = "INSERT INTO " + table.TableName + " VALUES (";
            int j = 0;
            int i = 0;

            foreach (var o in table.Columns)
            {
                var val = row.ItemArray[j];
                if (i > 0)
                    cmd += ",";
                cmd += "?par" + i.ToString(CultureInfo.InvariantCulture);
                i++;
                j++;
            }
            cmd += ");";
            Trace(cmd);
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var sqlCommand = (MySqlCommand)NewCommand(cmd, conn))
                    {
                        sqlCommand.CommandText = cmd;
                        j = 0;
                        i = 0;
                        foreach (var o in table.Columns)
                        {
                            var val = row.ItemArray[j];
                            string par = "?par" + i.ToString(CultureInfo.InvariantCulture);
                            // Binding by index keeps parameter N matched to column N.
                            sqlCommand.Parameters.AddWithValue(par, row[j]);
                            i++;
                            j++;
                        }

                        sqlCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
        }


        public void AddTableRow(ref DataRow row, DataTable table, string key, string val)
        {
            // get data for loop
            int j = 0;
            int i = 0;
            string cols = "";
            string values = "";
            foreach (DataColumn c in table.Columns)
            {
                // Columns that hold DBNull and the Id column are left out, so the server fills
                // them with their defaults or the auto-increment value.
                if (row.ItemArray[j].GetType() != typeof(DBNull))
                {
                    if (c.ColumnName.ToLower() != "id")
                    {
                        if (i > 0)
                        {
                            cols += ",";
                            values += ",";
                        }

                        cols += "?par" + i.ToString(CultureInfo.InvariantCulture);
                        values += c.ColumnName;
                        i++;
                    }
                }
                j++;
            }
            // generate insert cmd
            string cmds = "INSERT INTO " + table.TableName + "(" + values + ") VALUES (" + cols + ");";
            Trace(cmds);
            using (DbConnection conn = NewConnection())
            {
                try
                {

                    conn.Open();
                    using (var sqlCommand = (MySqlCommand)NewCommand(cmds, conn))
                    {
                        // parameters
                        j = 0;
                        i = 0;
                        foreach (DataColumn c in table.Columns)
                        {
                            if (row.ItemArray[j].GetType() != typeof(DBNull))
                            {
                                if (c.ColumnName.ToLower() != "id")
                                {
                                    string par = "?par" + i.ToString(CultureInfo.InvariantCulture);
                                    sqlCommand.Parameters.AddWithValue(par, row[c.ColumnName]);
                                    i++;
                                }
                            }
                            j++;
                        }

                        Trace(cmds);
                        sqlCommand.ExecuteNonQuery();
                        // The generated key is written back into the caller's row, which is why
                        // row is passed by ref.
                        if (table.Columns["Id"] != null)
                            row["Id"] = sqlCommand.LastInsertedId;
                    }
                }
                catch (MySqlException ex)
                {
                    // Only MySqlException is wrapped here; other exceptions reach the caller
                    // unchanged.
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", cmds, ex);
                }
            }
        }

        //-------------------------------------------------------------------------------
        public override DataTable GetTableListSelect(string sel)
        {
            DataTable dataset = new DataTable { Locale = CultureInfo.InvariantCulture };
            Trace(sel);
            // The adapter's select command gets a 600-second timeout, and sel must be a complete
            // statement.
            using (MySqlDataAdapter ad = new MySqlDataAdapter(sel, ConnectionString) { SelectCommand = { CommandTimeout = 600 } })
            {
                try
                {
                    ad.Fill(dataset);
                }
                catch (MySqlException ex)
                {
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", sel, ex);
                }
            }
            return dataset;
        }


        //-----------------------------------------------------------------------------------
        public int CheckTableExist(DataTable table, bool autoId, string indexColumn, List<string> constraints)
        {
            // Creates the table only when TableExist reports it missing, and returns 1 in both
            // cases.
            if( !TableExist(table))
                  CreateTable(table, autoId, indexColumn, constraints);
            return 1;
        }
        //-------------------------------------------------------------------------------
        public override bool TableExist(string name)
        {
            try
            {
                string dbName = DbName;
                // Checks information_schema inside the configured schema only, with both names
                // escaped; any matching row counts as existing.
                string cmdStr = "SELECT * FROM information_schema.tables WHERE table_schema='" + EscapeValue(dbName) + "' AND table_name='" + EscapeValue(name) + "'";
                var ds = GetTableListSelect(cmdStr);
                return ds.Rows.Count > 0;
            }
            catch (MySqlException testEx)
            {
                if (testEx.Number == 1146)  // test for table
                    return false;
            }
            return true;
        }

        //------------------------------------------------------------------------------
        public bool CheckUsable()
        {
            try
            {
                // CheckExist wraps every failure in FLInterfaceException, so any error there makes
                // this return false.
                CheckExist();
            }
            catch (FLInterfaceException)
            {
                return false;
            }
            return true;
        }

        //------------------------------------------------------------------------------
        public override void CheckExist()
        {
            string dbName = DbName;
            // Connects without a database so the check works even before the schema exists.
            string cs = ConnectionStringWithoutDb;
            using (var conn = new MySqlConnection(cs))
            {
                try
                {
                    string cmdStr = ("SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = '" +
                                     EscapeValue(dbName) + "'");
                    conn.Open();

                    DataTable dbTable = new DataTable("chk");
                    using (MySqlDataAdapter ad = new MySqlDataAdapter(cmdStr, conn) { SelectCommand = { CommandTimeout = 600 } })
                    {
                        ad.Fill(dbTable);
                    }
                    if (dbTable.Rows.Count == 0)
                    {
                        // Creates the schema only when the SCHEMATA query returned no row; the
                        // name is inserted as given.
                        using (var cmd = new MySqlCommand("CREATE DATABASE " + dbName + ";", conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", "Server='" + ServerName + "'", ex);
                }
            }
        }

        //------------------------------------------------------------------------------
        public override bool ExecuteCommand(string cmdStr)
        {
            // Opens a new connection per call and returns true, or throws FLInterfaceException
            // with the command text.
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", cmdStr, ex);
                }
            }
            return true;
        }
        //------------------------------------------------------------------------------
        public override void ExecuteCommand(IDbCommand cmd)
        {

            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    // The caller's command is attached to a new connection that is disposed when
                    // this method returns; the command itself stays owned by the caller.
                    cmd.Connection = conn;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", cmd.CommandText, ex);
                }
            }
        }

        //------------------------------------------------------------------------------
        public object ExecuteScalar(string cmdStr)
        {
            object res;
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                    {
                        Trace("executeScalar <" + cmdStr + ">");
                        // Returns the first column of the first row, or null when the query
                        // returns no rows.
                        res = cmd.ExecuteScalar();
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException("ConnectionString='" + ConnectionStringForMessage() + "'", cmdStr, ex);
                }
            }
            return res;
        }

        //-----------------------------------------------------------------------------------
        public override DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            // Calls inside this class that pass a DbConnection bind to the DbConnection overload
            // further down, which attaches no transaction; this override is reached through the
            // IDbConnection signature, as from the base class's RemoveTable.
            return new MySqlCommand(cmdStr, conn as MySqlConnection, _mTransaction as MySqlTransaction);
        }

        //-----------------------------------------------------------------------------------
        public override DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return new MySqlDataAdapter(selStr,conn as MySqlConnection);
        }

        //-------------------------------------------------------------------------------
        public override void Commit()
        {
            // Clearing the field afterwards makes a second Commit, or a Rollback, do nothing.
            if (_mTransaction != null)
            {
                _mTransaction.Commit();
                _mTransaction = null;
            }
        }

        //-------------------------------------------------------------------------------
        public override void Rollback()
        {
            if (_mTransaction != null)
            {
                _mTransaction.Rollback();
                _mTransaction = null;
            }
        }
        //-------------------------------------------------------------------------------
        public override DataRow GetTableRow(string sel) 
        {
            // sel must be a complete statement; only the first row is returned, and null when
            // there is none.
            DataTable dataset = GetTableListSelect(sel);

            if (dataset.Rows.Count > 0)
                return dataset.Rows[0];
            else
                return null;
        }

        //-------------------------------------------------------------------------------
        public void Open()
        {
        }

        //-------------------------------------------------------------------------------
        public bool IsOpen()
        {  
            // Data methods open their own connections, so Open, IsOpen and Close keep no
            // connection state.
            return true;
        }

        //-------------------------------------------------------------------------------
        public void Close()
        {
            Trace("provider close");
        }

        //-------------------------------------------------------------------------------
        public override bool ColumnExists(string tableName, string columnName)
        {
            // Limited to the configured schema, unlike GetColumnSize in the base class, which
            // searches every schema.
            string cmd = "SELECT * FROM information_schema.COLUMNS WHERE TABLE_NAME ='" + EscapeValue(tableName) + "' AND COLUMN_NAME = '" + EscapeValue(columnName) + "' AND TABLE_SCHEMA = '" + EscapeValue(DbName) + "'";

            var row = GetTableRow(cmd);
            return row != null;
        }

        #endregion
        #region IDBProvider methods
        //-------------------------------------------------------------------------------
        public override DbConnection NewConnection()
        {
            // Each call returns a new, unopened connection that the caller must open and dispose;
            // with pooling on, the driver can reuse the underlying network connection.
            return new MySqlConnection(ConnectionString);
        }

        //-------------------------------------------------------------------------------
        public DbCommand NewCommand(string cmdStr, DbConnection conn)
        {
            return new MySqlCommand(cmdStr, conn as MySqlConnection);
        }

        //-------------------------------------------------------------------------------
        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd)
        {
            // Any command that is not a MySqlCommand ends up as null through the as casts.
            MySqlDataAdapter oda = new MySqlDataAdapter
                {
                    SelectCommand = selCmd as MySqlCommand,
                    InsertCommand = insCmd as MySqlCommand,
                    UpdateCommand = updCmd as MySqlCommand,
                    DeleteCommand = delCmd as MySqlCommand
                };
            return oda;
        }

        //-------------------------------------------------------------------------------
        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn)
        {
              return new MySqlParameter {DbType = t, ParameterName = parName, Size = size, SourceColumn = srcColumn};
        }

        public string ServerVersion
        {
            get
            {
                // Queries the server on every read and returns null when no row comes back.
                DataTable dBT = GetTableListSelect("SELECT @@version");
                if (dBT != null)
                {
                    if (dBT.Rows.Count > 0)
                        return dBT.Rows[0][0].ToString();
                }
                return null;
            }

        }
        #endregion
        /// <summary>
        /// These explicit members forward to the inherited members, so the interface and the class
        /// read and write the same settings.
        /// </summary>
        void IRalvizoProvider.AddTableColumn(string collName, ItemType col)
        {
            AddTableColumn(collName, col);
        }

        int IRalvizoProvider.Port
        {
            get { return Port; }
            set { Port = value; }
        }
        string  IRalvizoProvider.DbName => DbName;
        string IRalvizoProvider.Password => Password;

        string IRalvizoProvider.Name => Name;
        string  IRalvizoProvider.ServerPublicName
        {
            get => ServerPublicName;
            set => ServerPublicName = value;
        }

        string IRalvizoProvider.ServiceName
        {
            get => ServiceName;
            set => ServiceName = value;
        }

        string IRalvizoProvider.FolderPath
        {
            get => FolderPath;
            set => FolderPath = value;
        }

        int IRalvizoProvider.DbMode
        {
            get => DbMode;
            set => DbMode = value;
        }

        string  IRalvizoProvider.UserName => UserName;
        int IRalvizoProvider.SyncPort
        {
            get => SyncPort;
            set => SyncPort = value;
        }



        bool IRalvizoProvider.CheckFoldersToServer
        {
            get => CheckFoldersToServer;
            set => CheckFoldersToServer = value;
        }

        bool IRalvizoProvider.Pooling
        {
            get => Pooling;
            set => Pooling = value;
        }

        bool IRalvizoProvider.UseAlias => UseAlias;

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
    }
}
