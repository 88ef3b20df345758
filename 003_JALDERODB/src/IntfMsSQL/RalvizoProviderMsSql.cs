/*
 * Adapts the generic SQL provider to SQL Server through the SqlClient library. The constructor
 * registers the CLR-to-SQL type map, and GetConnectionString builds the connection string from the
 * inherited server, instance, port, credential and pooling settings. The query and command methods
 * open a short-lived connection for each call, mostly through NewConnection. Reads are
 * SqlDataAdapter fills into DataTables. The insert builders render values inline through Format,
 * while UpdateTableRows and the key lookups pass values as parameters. CheckExist can create the
 * database before first use, AddTables copies whole DataSets together with their identity values,
 * and caught failures are rethrown as FLInterfaceException, some with the password masked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using JALDERO.DB.Interface;
using JALDERO.DB.IntfSQL;

namespace JALDERO.DB.IntfMsSQL
{
    /// <summary>
    /// RALVIZOProvider for MS SQL databases.
    /// </summary>
    public class RalvizoProviderMsSql : RALVIZOProviderSQL, IRalvizoProvider, IDisposable
    {
        /// <summary>
        /// Gates CheckExist: when false, CheckExist returns at once without contacting the server,
        /// and CheckUsable then reports true without any connection attempt.
        /// </summary>
        public bool CreateDbAllowed { get; set; }

        /// <summary>
        /// Fills MDict with the SQL type name and SqlDbType for each supported CLR type, then
        /// enables database creation and pooling by default; both flags can be changed before the
        /// first connection string is built.
        /// </summary>
        public RalvizoProviderMsSql(string dbName, string server, string username, string pw, bool useAlias)
        : base("MsSQL", dbName, server, username, pw, useAlias)
        {
            MDict.Add(typeof(int), new FlDataType {Name = "INT", Type = SqlDbType.Int});
            // uint is stored in the same signed INT as int, so only values up to int.MaxValue fit
            // the column.
            MDict.Add(typeof(uint), new FlDataType {Name = "INT", Type = SqlDbType.Int});
            MDict.Add(typeof(string), new FlDataType {Name = "VARCHAR(255)", Type = SqlDbType.VarChar});
            MDict.Add(typeof(long), new FlDataType {Name = "BIGINT", Type = SqlDbType.BigInt});
            MDict.Add(typeof(DateTime), new FlDataType {Name = "DATETIME", Type = SqlDbType.DateTime});
            MDict.Add(typeof(double), new FlDataType {Name = "FLOAT", Type = SqlDbType.Float});
            MDict.Add(typeof(byte[]), new FlDataType {Name = "VARBINARY(MAX)", Type = SqlDbType.VarBinary});
            CreateDbAllowed = true;
            Pooling = true;
        }

        /// <summary>
        /// dbName becomes the initial catalog only when it is non-empty, which lets CheckExist pass
        /// null and connect at server level before the database exists.
        /// </summary>
        string GetConnectionString(string dbName)
        {
            var builder = new SqlConnectionStringBuilder();
            // The port is appended after a comma only when it differs from 1433; e.g. Port 1500
            // gives ",1500" and Port 1433 gives nothing.
            var portString = Port != 1433 ? "," + Port : "";
            var instName = ServiceName;
            // Any casing of localhost is replaced by "." for the local machine; e.g. server
            // "host1", instance "INST" and port 1500 give "host1\INST,1500", while "LocalHost"
            // gives ".\INST,1500".
            if (ServerName.ToUpperInvariant() == "LOCALHOST")
            {
                builder.DataSource = ".\\" + instName + portString;
            }
            else
            {
                builder.DataSource = ServerName + "\\" + instName + portString;
            }

            // With integrated security the stored user name and password are left out of the
            // string entirely.
            if (IntegratedSecurity)
            { 
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.Password = Password;
                builder.UserID = UserName;
            }

            builder.UserInstance = false;
            // The session language set here also fixes SQL Server's default date order for string
            // literals, which the day-first dates written by Format rely on.
            builder.CurrentLanguage = "deutsch";
            // MARS lets several commands keep open result sets on one connection.
            builder.MultipleActiveResultSets = true;
            if (!string.IsNullOrEmpty(dbName)) builder.InitialCatalog = dbName;
            builder.Pooling = Pooling;
            var connectionString = builder.ConnectionString;

            return connectionString;
        }

        /// <summary>
        /// Recomputed on each read from the current DbName and settings, so changes take effect
        /// with the next NewConnection.
        /// </summary>
        public override string ConnectionString
        {
            get { return GetConnectionString(DbName); }
        }

        /// <summary>
        /// Copy of ConnectionString for error messages with any password replaced by asterisks;
        /// with integrated security there is no password and the string passes through unchanged.
        /// </summary>
        private string SafeConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder(ConnectionString);
                if (!string.IsNullOrEmpty(builder.Password)) builder.Password = "*****";
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// Connects without an initial catalog and asks the server for the database's id; db_id
        /// yields NULL when no such database exists, and only then is CREATE DATABASE issued.
        /// </summary>
        public override void CheckExist()
        {
            if (!CreateDbAllowed) return;

            try
            {
                using (var conn = new SqlConnection(GetConnectionString(null)))
                using (var cmd = new SqlCommand("SELECT db_id(@dbName)", conn))
                {
                    try
                    {
                        // The name goes in as a parameter; a null DbName is sent as an empty
                        // string.
                        cmd.Parameters.AddWithValue("@dbName", DbName ?? string.Empty);
                        conn.Open();
                        var result = cmd.ExecuteScalar();
                        if (result == DBNull.Value)
                        {
                            // CREATE DATABASE cannot take a parameter for the name, so the name is
                            // bracket-quoted with every ] doubled; e.g. a]b becomes [a]]b].
                            using (var cmd2 = new SqlCommand("CREATE DATABASE [" + DbName.Replace("]", "]]") + "]", conn))
                                cmd2.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        // Wraps open, query and create failures with the masked connection string
                        // and the inner message.
                        throw new FLInterfaceException("ConnectionString : <" + SafeConnectionString + ">" + Environment.NewLine + "Detail:" + e.Message, e);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures while constructing the connection or command, and also re-wraps
                // the exception from the inner handler, so callers can receive an
                // FLInterfaceException wrapped around another one.
                throw new FLInterfaceException("ConnectionString : <" + SafeConnectionString + ">" + Environment.NewLine + "Detail:" + e.Message, e);
            }
        }

        public string Upper
        {
            get { return "UPPER"; }
        }

        /// <summary>
        /// Renders SQL Server's % operator; e.g. Modulo("Id", 4) gives "(Id % 4)".
        /// </summary>
        public string Modulo(string op1, int op2)
        {
            return "(" + op1 + " % " + op2 + ")";
        }

        /// <summary>
        /// Reads at most one row through the raw-SQL overload; Fill still creates the columns, so
        /// even an empty table yields its column layout.
        /// </summary>
        public DataTable GetFirstTableRow(string tableName)
        {
            return GetTableListSelect("SELECT TOP 1 * FROM " + tableName);
        }

        /// <summary>
        /// Builds one CREATE TABLE statement from the DataTable's columns, taking each SQL type
        /// from GetType with the column's MaxLength, and runs it through ExecuteCommand.
        /// </summary>
        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            var cols = t.Columns.Count;
            var q = "CREATE TABLE " + t.TableName + " (";
            int i = 0;
            foreach (DataColumn c in t.Columns)
            {
                var type = GetType(c.DataType, c.MaxLength);
                q = q + c.ColumnName + " " + type;
                // Only a column named exactly Id (case-sensitive) becomes an identity primary key;
                // e.g. columns Id and Name give "CREATE TABLE T (Id <type> IDENTITY PRIMARY
                // KEY,Name <type>);".
                if (string.CompareOrdinal(c.ToString(), "Id") == 0)
                {
                    q += " IDENTITY PRIMARY KEY";
                }

                // Commas go between columns but not after the last one, using the column count
                // taken before the loop.
                if (i < cols - 1) q += ",";
                i++;
            }

            q += ");";
            // The cast that follows does not change dispatch: the virtual ExecuteCommand still
            // resolves to this class's override, which opens its own connection.
            Trace(q);
            ((RalvizoProvider)this).ExecuteCommand(q);
        }

        /// <summary>
        /// Loads every row of the named table into a DataTable carrying that name; any failure,
        /// including a missing table, is rethrown with the full exception text.
        /// </summary>
        public DataTable GetTableList(string name)
        {
            var t = new DataTable {TableName = name};
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var command = "SELECT * FROM " + name + ";";
                    using (var da = new SqlDataAdapter(command, conn as SqlConnection))
                    {
                        Trace(command);
                        da.Fill(t);
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
            return t;
        }

        /// <summary>
        /// Builds SELECT sel FROM name, adding a WHERE clause only when constraint is non-empty.
        /// </summary>
        public override DataTable GetTableListSelect(string name, string sel, string constraint)
        {
            var t = new DataTable {TableName = name};
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var command = "SELECT " + sel + " FROM " + name;
                    if (!string.IsNullOrEmpty(constraint)) command = command + " WHERE " + constraint;
                    Trace(command);
                    using (var da = new SqlDataAdapter(command, conn as SqlConnection))
                    {
                        da.Fill(t);
                        // FillSchema runs a second, schema-only query after Fill and applies the
                        // source's key and column constraints to the already filled table.
                        da.FillSchema(t, SchemaType.Source);
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
            return t;
        }

        /// <summary>
        /// Returns the first row whose key column equals id, or null when none matches; an empty
        /// cols means all columns. A null id is sent as an empty string parameter.
        /// </summary>
        public DataRow FindTableRowToId(string tableName, string id, string key, string cols)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    if (string.IsNullOrEmpty(cols)) cols = "*";
                    var t = new DataTable();
                    var command = "SELECT " + cols + " FROM " + tableName + " WHERE " + key + " = @id;";
                    Trace(command);
                    using (var da = new SqlDataAdapter(command, conn as SqlConnection))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@id", id ?? string.Empty);
                        da.Fill(t);
                    }

                    // With several matches only the first row returned by the server is used.
                    if (t.Rows.Count > 0) return t.Rows[0];
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// The id is converted to text and all columns are read; e.g. 42 becomes the parameter
        /// value "42".
        /// </summary>
        public DataRow FindTableRowToId(string tableName, int id, string key)
        {
            return FindTableRowToId(tableName, id.ToString(), key, "*");
        }

        public void UpdateTableRows(DataTable table, DataRow row, string cond)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var command = "UPDATE " + table.TableName + " SET ";
                    var i = 0;
                    foreach (var colv in table.Columns)
                    {
                        var col = colv as DataColumn;
                        if (col == null) continue;
                        var cs = colv.ToString();
                        if (String.Compare(col.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            if (i > 0)
                                command += ",";
                            // E.g. columns Id, Name and Age give "UPDATE T SET
                            // Name=@par0,Age=@par1 WHERE cond"; Id is skipped in any casing.
                            command = command + cs + "=@par" + i;
                            i++;
                        }
                    }
                    
                    // cond is inserted verbatim, so it must be a complete SQL condition with any
                    // literals already escaped.
                    command = command + " WHERE " + cond;
                    Trace(command);
                    using (var cmd = NewCommand(command, conn) as SqlCommand)
                    {
                        if (cmd != null)
                        {
                            // The counter restarts so the parameter names match those written into
                            // the SET list.
                            i = 0;
                            foreach (var colv in table.Columns)
                            {
                                var col = colv as DataColumn;
                                if (col != null && string.Compare(col.ColumnName, "Id", StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    var dt = GetDbType(col.DataType);
                                    // Each parameter takes its SqlDbType from GetDbType and its
                                    // value from the row's current cell; size 0 lets SqlClient
                                    // infer the size from the value.
                                    var p = new SqlParameter("@par" + i, dt, 0, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, row[col.ColumnName]);
                                    cmd.Parameters.Add(p);
                                    i++;
                                }
                            }

                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }

        public void UpdateTableRow(DataTable table, DataRow row, string key)
        {
            // Targets the single row whose Id equals this row's Id, written as an escaped, quoted
            // literal; e.g. Id 7 gives "Id = '7'". A row without an Id column makes the indexer
            // throw before any connection opens.
            var cond = "Id = '" + EscapeLiteral(row["Id"]) + "'";
            UpdateTableRows(table, row, cond);
        }

        /// <summary>
        /// Renders a value as an inline SQL literal for the INSERT builders; t is the value's
        /// runtime type.
        /// </summary>
        private string Format(Type t, object o)
        {
            if (t == MDateTimeType)
            {
                var d = (DateTime) o;
                // The pattern is explicit, so the formatter only supplies the ':' time separator,
                // which custom patterns take from the culture; the day-first order depends on the
                // session date order.
                var formattedDate = d.ToString("dd-MM-yyyy HH:mm:ss", MDateFormatterD);
                return "'" + formattedDate + "'";
            }

            if (t == MStringType)
            {
                var s = o.ToString();
                // Single quotes are doubled so the text stays one literal; e.g. it's becomes
                // 'it''s'.
                s = s.Replace("'", "''");
                return "'" + s + "'";
            }

            var bytes = o as byte[];
            if (bytes != null)
            {
                // Byte arrays become a hex binary literal; e.g. bytes 0A FF give 0x0AFF.
                return "0x" + BitConverter.ToString(bytes).Replace("-", "");
            }

            var formattable = o as IFormattable;
            if (formattable != null)
            {
                // Numbers use the invariant culture, so decimals keep a dot; e.g. 1.5 stays 1.5
                // and never becomes a comma form.
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }

            // Remaining types, bool among them, are written with plain ToString and without
            // quotes.
            return o.ToString();
        }

        /// <summary>
        /// Inserts one row using inline literals. DBNull cells are left out of both the column list
        /// and the value list, so the server fills those columns itself. Both passes walk the same
        /// column order, which keeps names and values aligned.
        /// </summary>
        public void AddTableRow(DataRow row, DataTable table)
        {
            Trace("addTableRow");

            var command = "INSERT INTO " + table.TableName + " (";
            var i = 0;
            var s = 0;
            foreach (var col in table.Columns)
            {
                var cs = col.ToString();
                var v = row.ItemArray[i];
                // Empty cells are DBNull and not null, so GetType can be called directly.
                var t = v.GetType();
                if (t != typeof (DBNull))
                {
                    if (s != 0) command += ",";
                    command += cs;
                    s++;
                }

                i++;
            }

            command += ") VALUES (";
            i = 0;
            s = 0;
            foreach (var col in table.Columns)
            {
                var v = row.ItemArray[i];
                var t = v.GetType();
                if (t != typeof (DBNull))
                {
                    if (s != 0) command += ",";
                    // E.g. columns Id (DBNull) and Name "a" give "INSERT INTO T (Name) VALUES
                    // ('a');".
                    command += Format(t, v);
                    s++;
                }

                i++;
            }

            command += ");";

            Trace(command);
            ((RalvizoProvider) this).ExecuteCommand(command);
        }


        /// <summary>
        /// Unlike the three-argument overload, this one adds no FROM: sel must already hold the
        /// column list and the FROM clause, and order is appended verbatim, so it must include
        /// ORDER BY itself.
        /// </summary>
        public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var sqlSelect = "SELECT ";
                    var T = new DataTable {Locale = CultureInfo.InvariantCulture};
                    // A positive limit adds TOP, and zero or negative means no limit; e.g. sel "*
                    // FROM T", constraint "A=1", order "ORDER BY A" and limit 5 give "SELECT Top 5
                    // * FROM T WHERE A=1 ORDER BY A;".
                    if (limit > 0) sqlSelect = sqlSelect + "Top " + limit.ToString(CultureInfo.InvariantCulture) + " ";
                    sqlSelect += sel;
                    if (!string.IsNullOrEmpty(constraint)) sqlSelect = sqlSelect + " WHERE " + constraint;
                    if (!string.IsNullOrEmpty(order)) sqlSelect = sqlSelect + " " + order;
                    sqlSelect += ";";
                    using (var da = new SqlDataAdapter(sqlSelect, conn as SqlConnection))
                    {
                        da.Fill(T);
                        da.FillSchema(T, SchemaType.Source);
                    }

                    return T;
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }

        /// <summary>
        /// Decides which cells AddTables copies: only DataColumn entries whose type is not byte[]
        /// and whose value is not DBNull, so binary columns are never copied.
        /// </summary>
        private bool CellValid(object col, object o)
        {
            var c = col as DataColumn;
            if (c != null)
            {
                if (c.DataType == typeof (byte[])) return false;
                return o.GetType() != typeof (DBNull);
            }

            return false;
        }

        /// <summary>
        /// Copies every row of every table in the DataSet with its own Id values, using one
        /// connection for all statements and reporting progress per row through SetProgressStep.
        /// </summary>
        public override void AddTables(DataSet s)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    var sqlInsert = "";
                    try
                    {
                        foreach (DataTable t in s.Tables)
                        {
                            var i = 0;
                            SetProgressStep(i);

                            // IDENTITY_INSERT is a session setting, which is why one connection
                            // serves every statement. SQL Server allows it ON for only one table
                            // per session, so it is switched OFF before the next table, and it
                            // rejects the statement for a table without an identity column.
                            var sqlSet = "SET IDENTITY_INSERT " + t.TableName + " ON; ";
                            using (var cmd = NewCommand(sqlSet, conn))
                                cmd.ExecuteNonQuery();
                            foreach (DataRow row in t.Rows)
                            {
                                // The post-increment reports 0 for the first row as well as at
                                // table start, then 1, 2 and so on.
                                SetProgressStep(i++);
                                // first collect columns that are non-null and not binary
                                sqlInsert = @"INSERT INTO " + t.TableName + " (";
                                var j = 0;
                                var s2 = 0;
                                foreach (var col in t.Columns)
                                {
                                    var v = row.ItemArray[j];
                                    if  (CellValid(col, v))
                                    {
                                        var cs = t.Columns[j].ToString();
                                        if (s2 != 0) sqlInsert += ",";
                                        sqlInsert += col.ToString();
                                        s2++;
                                    }

                                    j++;
                                }

                                //  value
                                sqlInsert += ") VALUES (";
                                j = 0;
                                s2 = 0;
                                foreach (var col in t.Columns)
                                {
                                    var v = row.ItemArray[j];
                                    if (CellValid(col, v))
                                    {
                                        var cs = t.Columns[j].ToString();
                                        if (s2 != 0) sqlInsert += ",";
                                        // Uses the same order and filter as the column pass, so
                                        // each inlined value lines up with its column name.
                                        sqlInsert += Format(v.GetType(), v);
                                        s2++;
                                    }

                                    j++;
                                }

                                sqlInsert += ");";

                                Trace(sqlInsert);
                                using (var cmd = NewCommand(sqlInsert, conn))
                                    cmd.ExecuteNonQuery();
                            }

                            var sqlUnset = "SET IDENTITY_INSERT " + t.TableName + " OFF; ";
                            using (var cmd = NewCommand(sqlUnset, conn))
                                cmd.ExecuteNonQuery();
                        }
                    }
                    catch (SqlException e)
                    {
                        // SQL errors are wrapped here and then wrapped once more by the outer
                        // handler.
                        throw new FLInterfaceException(e.ToString());
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }

        /// <summary>
        /// Inserts the row without DBNull cells and without its Id column (matched
        /// case-insensitively), then re-reads the stored row by the key column and hands it back
        /// through row, so the caller sees server-assigned values such as the identity Id. key
        /// should identify one row; when nothing matches, row is left as passed.
        /// </summary>
        public void AddTableRow(ref DataRow row, DataTable table, string key, string val)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();

                    var command = @"INSERT INTO " + table.TableName + " (";
                    var i = 0;
                    var s = 0;
                    foreach (var col in table.Columns)
                    {
                        var v = row.ItemArray[i];
                        if (v.GetType() != typeof (DBNull))
                            if (String.CompareOrdinal(table.Columns[i].ToString().ToLower(), "id") != 0)
                            {
                                if (s != 0) command += ",";
                                command += col.ToString();
                                s++;
                            }

                        i++;
                    }

                    command += ") VALUES (";
                    i = 0;
                    s = 0;
                    foreach (var col in table.Columns)
                    {
                        var v = row.ItemArray[i];
                        if (v.GetType() != typeof (DBNull))
                            if (String.CompareOrdinal(table.Columns[i].ToString().ToLower(), "id") != 0)
                            {
                                if (s != 0) command += ",";
                                command += Format(v.GetType(), v);
                                s++;
                            }

                        i++;
                    }

                    command += ");";

                    Trace(command);
                    using (var cmd = NewCommand(command, conn))
                        cmd.ExecuteNonQuery();
                    var t = new DataTable();
                    // The lookup runs on the same connection right after the insert, with the key
                    // value from the original row passed as a parameter.
                    command = "SELECT * FROM " + table.TableName + " tab WHERE tab." + key + " = @key;";
                    Trace(command);
                    using (var da = new SqlDataAdapter(command, conn as SqlConnection))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@key", row[key]);
                        da.Fill(t);
                    }

                    if (t.Rows.Count > 0)
                    {
                        // The returned row belongs to a new DataTable; table itself gains no row.
                        row = t.Rows[0];
                        var id = Convert.ToInt32(row["Id"]);
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }

        /// <summary>
        /// Runs caller-supplied SQL as is and returns all result rows; on failure the exception
        /// carries the masked connection string and the SQL text.
        /// </summary>
        public override DataTable GetTableListSelect(string sel)
        {
            var t = new DataTable();
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    Trace(sel);
                    using (var da = new SqlDataAdapter(sel, conn as SqlConnection))
                    {
                        da.Fill(t);
                    }
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException("ConnectionString='" + SafeConnectionString + "'", sel, e);
                }
            }
            return t;
        }

        /// <summary>
        /// Creates the table only when TableExist finds no table of that name; the result is 1 in
        /// both cases.
        /// </summary>
        public int CheckTableExist(DataTable table, bool autoId, string indexColumn, List<string> constraints)
        {
            if (!TableExist(table)) CreateTable(table, autoId, indexColumn, constraints);
            return 1;
        }

        /// <summary>
        /// Reports whether CheckExist completes, returning false after tracing any exception.
        /// Because CheckExist may create the database, this check can change the server.
        /// </summary>
        public bool CheckUsable()
        {
            var r = false;
            try
            {
                CheckExist();
                r = true;
            }
            catch (Exception e)
            {
                Trace(e.ToString());
            }
            return r;
        }

        /// <summary>
        /// Runs one non-query statement on a fresh connection. Only SqlException is caught and
        /// rewrapped with the masked connection string and the statement; other exception types
        /// propagate unchanged. The result is true whenever nothing is thrown.
        /// </summary>
        public override bool ExecuteCommand(string cmdStr)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    using (var cmd = NewCommand(cmdStr, conn))
                        cmd.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    Trace(e.ToString());
                    throw new FLInterfaceException("ConnectionString='" + SafeConnectionString + "'", cmdStr, e);
                }
            }
            return true;
        }

        /// <summary>
        /// The command binds to the connection only when it is a SqlConnection; any other type
        /// leaves the command without a connection.
        /// </summary>
        public override DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return new SqlCommand(cmdStr, conn as SqlConnection);
        }

        public override DbCommand NewCommand(string cmdStr, IDbConnection conn, IDbTransaction ta)
        {
            return new SqlCommand(cmdStr, conn as SqlConnection, ta as SqlTransaction);
        }

        /// <summary>
        /// Returns the first row of the query result, or null when there is none.
        /// </summary>
        public override DataRow GetTableRow(string sel)
        {
            var T = GetTableListSelect(sel);
            if (T.Rows.Count <= 0) return null;
            return T.Rows[0];
        }

        /// <summary>
        /// Overload for DbConnection arguments; a call with an IDbConnection-typed argument goes to
        /// the override instead.
        /// </summary>
        public DbCommand NewCommand(string cmdStr, DbConnection conn)
        {
            return new SqlCommand(cmdStr, conn as SqlConnection);
        }

        /// <summary>
        /// Each call creates a new, unopened connection that the caller opens and disposes; pooling
        /// in the connection string lets the driver reuse the physical connections.
        /// </summary>
        public override IDbConnection NewConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        public override DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return new SqlDataAdapter(selStr, conn as SqlConnection);
        }

        /// <summary>
        /// A command that is null or not a SqlCommand leaves that adapter slot empty.
        /// </summary>
        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd)
        {
            var adapter = new SqlDataAdapter
            {
                SelectCommand = selCmd as SqlCommand,
                InsertCommand = insCmd as SqlCommand,
                UpdateCommand = updCmd as SqlCommand,
                DeleteCommand = delCmd as SqlCommand
            };
            return adapter;
        }

        /// <summary>
        /// Builds a parameter without a value, bound to srcColumn, so an adapter takes each row's
        /// value from that column when it runs the command.
        /// </summary>
        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn)
        {
            var parameter = new SqlParameter
            {
                DbType = t,
                ParameterName = parName,
                Size = size,
                SourceColumn = srcColumn,
            };

            return parameter;
        }
    } // class
} // namespace
