/*
 * Provides Firebird database access on top of a shared SQL base class. SQL statements are built as
 * text, and almost every operation opens its own FbConnection and disposes it afterwards. Creating
 * a table with auto IDs runs four steps in order: CreateGenerator, CREATE TABLE, CreateTrigger,
 * then an optional index. AddTableRow with a key then reads the generator back to fill the row's
 * ID. Reads go through FillDataTable, which retries up to three times, and Firebird errors are
 * rethrown as FLInterfaceException carrying the query text. CheckExist and CheckUsable create a
 * missing database and reject engines older than major version 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using JALDERO.DB.Interface;
using JALDERO.DB.IntfSQLBase;
namespace JALDERO.DB.IntfFirebird4
{
    public class RalvizoProviderFirebird4 : RALVIZOProviderSQLBase, IRalvizoProvider, IDisposable
    {
		/// <summary>
		/// With en-GB number formatting, a double is written with a point as the decimal separator,
		/// so 2.5 becomes "2.5". That form is usable as an SQL numeric literal.
		/// </summary>
		private readonly NumberFormatInfo _mNumberInfo = new CultureInfo("en-GB", false).NumberFormat;
        /// <summary>
        /// Date literals in Format are written with de-DE date and time formatting, which orders
        /// the date as day, month, year.
        /// </summary>
        private readonly DateTimeFormatInfo _mDateTimeInfoDe = new CultureInfo("de-DE", false).DateTimeFormat;

        public RalvizoProviderFirebird4(string dbName, string server, string username, string pw, bool useAlias)
            : base("Firebird", dbName, server, username,pw, useAlias)
        {
            // Maps each CLR type to the Firebird column type used when building CREATE TABLE and
            // ALTER TABLE statements. UInt32 shares INTEGER with Int32.
            MDict.Add(typeof(Int32),    new FlDataType { Name = "INTEGER"});
            MDict.Add(typeof(UInt32),   new FlDataType { Name = "INTEGER" });
            MDict.Add(typeof(String),   new FlDataType { Name = "VARCHAR(XXX)" });
            MDict.Add(typeof(Double),   new FlDataType { Name = "DOUBLE PRECISION" });
            MDict.Add(typeof(Int64),    new FlDataType { Name = "BIGINT" });
            MDict.Add(typeof(Byte[]),   new FlDataType { Name = "BLOB SUB_TYPE BINARY SEGMENT SIZE 20" });
            MDict.Add(typeof(DateTime), new FlDataType { Name = "TIMESTAMP" });

        }

		public string Upper => "UPPER";

		public DataTable GetFirstTableRow(string tableName)
        {
            // FIRST 1 is Firebird's row limit. The whole statement goes to the single-argument
            // GetTableListSelect, which runs it unchanged.
            return GetTableListSelect("SELECT FIRST 1 * FROM " + tableName);
        }


        public string Modulo(string op1, int op2)
        {
            // op1 is inserted verbatim, so it may be a column or an expression: Modulo("ID", 10)
            // gives "MOD (ID,10)".
            return "MOD (" + op1 + "," + op2 + ")";
        }

        private void CreateGenerator(string tableName)
        {
            var qry = "";
            try
            {
                // Unquoted identifiers are case-insensitive in Firebird, so this name matches the
                // "gen_<table>_Id" spelling used by CreateTrigger and AddTableRow.
                qry = "CREATE GENERATOR gen_" + tableName + "_id;";
                ExecuteCommand(qry);
            }
            catch (FbException ex)
            {
                throw new FLInterfaceException(ex.ToString(), qry, ex);
            }
        }


        public void CreateTable(DataTable t, bool autoId, string indexColumn, List<string> constraints)
        {
            var qry = "";
            try
            {
                // The generator must exist before the trigger that calls GEN_ID on it is created
                // further down.
                if (autoId)
                    CreateGenerator(t.TableName);
                var cols = t.Columns.Count;

                qry = "CREATE TABLE " + t.TableName + " (";
                var ic = 0;
                foreach (DataColumn column in t.Columns)
                {
                    var type = GetType(column.DataType, column.MaxLength);
                    qry = qry + column.ColumnName + " " + type;
                    // A column named ID in any letter case gets NOT NULL, which the primary key
                    // needs.
                    if (string.Compare(column.ToString(), "ID", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        qry += " NOT NULL";
                    }
                    // Adds a comma after every column except the last; with 3 columns, commas
                    // follow the first and second.
                    if (ic < cols - 1)
                    {
                        qry += ",";
                    }
                    ic++;
                }

                if (autoId)
                {
                    // With autoId, the DataTable must contain an Id column, otherwise this key
                    // clause makes the CREATE fail.
                    qry += ",PRIMARY KEY (Id)";
                }

                if ((constraints != null) && (constraints.Count > 0))
                {
                    foreach (var constraint in constraints)
                    {
                        // Each entry is appended after the CONSTRAINT keyword as-is, so it must
                        // hold both the name and the definition.
                        qry = qry + ", CONSTRAINT " + constraint;
                    }
                }

                qry += ");";

                ExecuteCommand(qry);

                if (autoId)
                {
                    // The trigger is created only after the table exists because it is declared
                    // FOR that table.
                    CreateTrigger(t.TableName);
                }

                if (!String.IsNullOrEmpty(indexColumn))
                {
                    IndexOnColumn(t.TableName, indexColumn);
                }


            }
            catch (FbException ex)
            {
                throw new FLInterfaceException(ex.ToString(), qry, ex); 
            }
        }


        void IndexOnColumn(string tableName, string indexColumn)
        {
            // The quoted index name keeps its exact case, and every table gets the same "_Index01"
            // suffix. This scheme therefore gives one index per table.
            var columnName = "\"" + tableName + "_Index01" + "\"";
            var cmd = "CREATE INDEX " + columnName + " ON " + tableName + " (" + indexColumn  + ");";
            ExecuteCommand(cmd);
        }

        private void CreateTrigger(string tableName)
        {
            var qry = "CREATE TRIGGER trigger_" + tableName + " FOR " + tableName;
            try
            {
                // Before each insert the trigger overwrites NEW.ID with the next generator value,
                // so any ID supplied by the insert is replaced.
                qry = qry + " ACTIVE BEFORE INSERT POSITION 0 " +
                      "AS BEGIN " +
                      "NEW.ID = GEN_ID(gen_" + tableName + "_Id, 1); " +
                      "END";

                ExecuteCommand(qry);
            }
            catch (FbException ex)
            {
                throw new FLInterfaceException(ex.ToString(), qry, ex);
            }
        }

        public DataTable GetTableList(string name)
		{
			// An invariant locale keeps sorting and filtering inside the DataTable independent of
			// the machine's culture.
			var table = new DataTable {TableName = name, Locale = CultureInfo.InvariantCulture};
			FillDataTable(ref table, "SELECT * FROM " + name + ";");
            return table;
		}

		public override DataTable GetTableListSelect(string name, string sel, string constraint)
		{
            var qry = "";
            try
            {
                var table = new DataTable
                {
                    TableName = name,
                    Locale = CultureInfo.InvariantCulture
                };
                // For example, name "T", sel "ID" and constraint "QTY>1" give "SELECT ID FROM T
                // WHERE QTY>1;".
                qry = "SELECT " + sel + " FROM " + name;
                if (!String.IsNullOrEmpty(constraint))
                {
                    qry = qry + " WHERE " + constraint;
                }
                qry = qry + ";";
                FillDataTable(ref table, qry);
                return table;
            }
            catch (FbException ex)
            {
                throw new FLInterfaceException(ex.ToString(), qry, ex);
            }
        }

		/// <summary>
		/// No FROM is added here, so sel must hold both the column list and the FROM clause, and
		/// order must include ORDER BY. For example, sel "* FROM T", limit 5 and order "ORDER BY
		/// ID" give "SELECT First 5 * FROM T ORDER BY ID;".
		/// </summary>
		public override DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
		{
			var qry = "SELECT ";
			try
			{
				var table = new DataTable {Locale = CultureInfo.InvariantCulture};
				if (limit > 0)
				{
					qry = qry + "First "+limit.ToString(CultureInfo.InvariantCulture)+" ";
				}

				qry += sel;
				if (!String.IsNullOrEmpty(constraint))
				{
					qry = qry + " WHERE " + constraint;
				}
				if (!String.IsNullOrEmpty(order))
				{
					qry = qry + " " + order;
				}
                qry = qry + ";";
				FillDataTable(ref table, qry);
				return table;
			}
			catch (FbException ex)
			{
				throw new FLInterfaceException(ex.ToString(), qry, ex); 
			}
		}

		public DataRow FindTableRowToId(string tableName, string id, string key, string cols)
		{
			using (var conn = NewConnection())
			{
				try
				{
					conn.Open();
					var table = new DataTable {Locale = CultureInfo.InvariantCulture};

					// An empty or null cols selects all columns.
					if (String.IsNullOrEmpty(cols))
					{
						cols = "*";
					}

					// The id is always compared as a quoted string literal with its single quotes
					// doubled. A null id gives the empty literal ''.
					var qry = "SELECT " + cols + " FROM " + tableName + " tab WHERE tab." + key + " = '" + id?.Replace("'", "''") + "'";
					using (new FbDataAdapter(qry, conn as FbConnection))
					{
						FillDataTable( ref table, qry);
					}

					// Returns the first matching row. When nothing matches, control falls through
					// to the null return below.
					if (table.Rows.Count > 0)
					{
						return table.Rows[0];
					}
				}
				catch (Exception ex)
				{
					// Any failure is wrapped with its text only, without the query.
					throw new FLInterfaceException(ex.ToString());
				}
			}

			return null;
		}

        public DataRow FindTableRowToId(string tableName, string id, string key)
		{
			return FindTableRowToId(tableName, id, key, "*");
		}

		public DataRow FindTableRowToId(string tableName, int id, string key)
		{
			// The integer is formatted invariantly and then compared as a string literal, leaving
			// the conversion to Firebird.
			return FindTableRowToId(tableName, id.ToString(CultureInfo.InvariantCulture), key);
		}

		/// <summary>
		/// Unlike FillDataTable, this makes a single attempt and wraps any failure.
		/// </summary>
		protected void FillDataSet(ref DataSet ds, string cmd)
		{
			using (var conn = NewConnection())
			{
				try
				{
					conn.Open();
					var da = NewAdapter(cmd, conn);
					da.Fill(ds);
					Trace("FillDataSet <"+cmd+">");
				}
				catch (Exception ex)
				{
					throw new FLInterfaceException(ex.ToString(), ex); 
				}
			}
		}

		protected void FillDataTable(ref DataTable dt, string cmd)
		{
			using (var conn = NewConnection())
			{
				Trace("FillDataTable start<" + cmd + ">");

				// Up to three attempts are made. A failure on the first or second attempt moves
				// straight to the next one with no delay.
				const int lockTrys = 3;

				for (var i = 0; i < lockTrys; i++)
				{
					try
					{
						// Opening an already open ADO.NET connection throws, so a retry closes it
						// first and starts from a fresh open.
						if (conn.State == ConnectionState.Open)
							conn.Close();

						conn.Open();

						using (var c = NewCommand(cmd, conn) as FbCommand)
						{
							var da = new FbDataAdapter(c);

							da.Fill(dt);
							Trace("FillDataTable end<" + cmd + ">");
						}
						// Leaving the loop after a successful fill keeps later attempts from
						// filling dt again and duplicating rows.
						break;
					}
					catch (Exception ex)
					{
						// Only the third failure is traced and rethrown, wrapped with a fixed
						// German message.
						if (i < lockTrys - 1) continue; // next try
						TraceException(ex, "FillDataTable");
						throw new FLInterfaceException("Fehler beim Zugriff auf Datenbank", ex);
					}
				}
			}
		}

		/// <summary>
		/// Turns one value into SQL literal text for AddTableRow. The branch is chosen by comparing
		/// t with the base class's type fields, and anything unmatched falls back to ToString.
		/// </summary>
		public string Format(Type t, object o, int maxLength)
		{
			if (t == MDateTimeType)
			{
				return "'" + Convert.ToString(o, _mDateTimeInfoDe) + "'";
			}
			if (t == MDoubleType)
			{
				return Convert.ToString(o, _mNumberInfo);
			}
			if (t == typeof(byte[]))
			{
				// BitConverter gives "0A-FF" for the bytes 0x0A and 0xFF. With the dashes removed,
				// the literal becomes x'0AFF'.
				return "x'" + BitConverter.ToString((byte[])o).Replace("-", "") + "'";
			}
			if (t == MIntegerType)
			{
				// A DBNull integer is written as 0 rather than NULL.
				if (o is DBNull)
					return "0";
				return o.ToString();
			}
			if (t == MStringType)
			{
				// DataColumn.MaxLength defaults to -1, so unlimited columns are truncated to 255
				// characters.
				var length = maxLength > 0 ? maxLength : 255;
				// Truncation happens before quotes are doubled. With length 3, "ab'cd" is cut to
				// "ab'" and returned as 'ab'''.
				if (o.ToString().Length > length)
				{
					o = o.ToString().Substring(0, length);
				}
				o = o.ToString().Replace("'", "''");
				return "'" + o + "'";
			}
			return o.ToString();
		}

		private FbTransaction BeginTransaction(FbConnection c)
		{
			// The base class's TransactionWait setting decides whether lock conflicts wait or fail
			// at once.
			var fbo = new FbTransactionOptions {TransactionBehavior = TransactionWait ? FbTransactionBehavior.Wait : FbTransactionBehavior.NoWait};

			var t = c.BeginTransaction(fbo);

			return t;
		}
		
		public void UpdateTableRow(DataTable table, DataRow row, string cond)
		{
			try
			{
				UpdateTableRowIntern(table, row, cond);
			}
			catch (Exception ex)
			{
				// The deadlock test looks two inner exceptions down. It sleeps one second and then
				// recurses, so the update repeats for as long as each failure reports a deadlock;
				// any other error propagates.
				if (ex.InnerException?.InnerException?.Message.Contains("deadlock") == true)
				{
					System.Threading.Thread.Sleep(1000);
					try
					{
						UpdateTableRow(table, row, cond);
					}
					catch
					{
						throw;
					}

				}
				else
				{
					throw;
				}
			}
		}


		private void UpdateTableRowIntern(DataTable table, DataRow row, string cond)
		{
			using (var conn = NewConnection())
			{
				// With columns ID, NAME and QTY and cond "ID", the statement becomes "UPDATE T SET
				// NAME=@par0,QTY=@par1 WHERE ID=@parKey".
				var qry = "UPDATE " + table.TableName + " SET ";

				try
				{

					conn.Open();

					var para = 0;
					foreach (var o in table.Columns)
					{
						var name = o.ToString();
						// Column names are upper-cased and compared ordinally with cond, so cond
						// must already be in upper case. Otherwise the key column is also placed
						// in the SET list.
						if (string.CompareOrdinal(name.ToUpper(), cond) != 0)
						{
							if (para > 0)
							{
								qry += ",";
							}
							qry = qry + name + "=@par" + para.ToString(CultureInfo.InvariantCulture);
							para++; 
						}
					}
					qry = qry + " WHERE " + cond + "=@parKey";

                    Trace(qry);

                    using (FbCommand c = NewCommand(qry, conn) as FbCommand)
					{
						// This loop must skip the same column in the same order as the first loop,
						// so that @parN lines up with the name it was built for.
						para = 0;
						foreach (DataColumn col in table.Columns)
						{
							if (string.CompareOrdinal(col.ToString().ToUpper(), cond) != 0)
							{
								string parName = @"@par" + para;
                                c.Parameters.Add(parName, row[col.ColumnName]);
								para++;
							}
						}
						// The key value comes from the row itself, so it identifies the database
						// row to update.
						c.Parameters.Add("@parKey", row[cond]);

						

						c.CreateParameter();
						c.CommandType = CommandType.Text;
						try
						{
							c.ExecuteNonQuery();
						}
						catch (FbException ex)
						{
							// The error message prefers the inner exception's full text over the
							// outer message.
							var eMess = ex.InnerException != null ? ex.InnerException.ToString() : ex.Message;
							throw new FLInterfaceException(eMess, qry, ex);
						}
					}
				}
				catch (FbException ex)
				{
					var outEx = ex;
					var eMess = outEx.InnerException != null ? outEx.InnerException.ToString() : ex.Message;
					throw new FLInterfaceException(eMess, qry, outEx);
				}
			}
		}

        public void AddTableRow(DataRow row, DataTable table)
		{
			// Both passes skip DBNull values, so the column list and the value list stay aligned.
			// A row (DBNull, "A", 5) over ID, NAME, QTY yields the column list (NAME,QTY).
			var qry = "INSERT INTO " + table.TableName + " (";
			var colCount = 0;
			var itemCount = 0;
			foreach (var o in table.Columns)
			{
				var name = o.ToString();
				{
					if (row.ItemArray[itemCount].GetType() != typeof (DBNull))
					{
						if (colCount != 0)
						{
							qry += ",";
						}
						qry = qry + name;
						++colCount;
					}
					itemCount++;
				}
			}
			qry += ") VALUES (";
			itemCount = 0;
			colCount = 0;
			foreach (DataColumn col in table.Columns)
			{
				var val = row.ItemArray[itemCount];
				{
					if (val.GetType() != typeof (DBNull))
					{
						if (colCount != 0)
						{
							qry += ",";
						}
						// The literal is chosen by the value's runtime type, not by the column's
						// DataType. MaxLength comes from the column.
						qry = qry + Format(val.GetType(), val, col.MaxLength);
						++colCount;
					}
					itemCount++;
				}
			}
			qry += ");";

			ExecuteCommand(qry);
		}

		public void AddTableRow(ref DataRow row, DataTable table, string key, string val)
		{
            AddTableRow(row, table);
            // GEN_ID with step 0 reads the generator's current value without incrementing it, so
            // this returns the value most recently issued by the insert trigger.
            var id = ExecuteScalar("SELECT GEN_ID (gen_" + table.TableName + "_id,0) FROM RDB$DATABASE").ToString();
            // The string is assigned into the ID column, and DataRow converts it to that column's
            // type.
            row["ID"] = id;
		}


		public override DataTable GetTableListSelect(string sel)
		{
			var table = new DataTable {Locale = CultureInfo.InvariantCulture};
			// sel is run as a complete statement.
			FillDataTable(ref table, sel);
			return table;
		}


        /// <summary>
        /// TransactionStart, Commit and Rollback are empty, so statements are not grouped into one
        /// transaction here.
        /// </summary>
        public override void TransactionStart(IDbConnection conn)
        {
        }

        public override void Commit()
        {
        }

		protected bool TableChanged(DataTable table)
		{
			// Always returns false, so CheckTableExist leaves an existing table as it is.
			return false;
		}

        public override DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return new FbCommand(cmdStr, conn as FbConnection);
        }
        public override void Rollback()
        {
        }

		private void AlterTable(DataTable table)
		{
			Trace("AlterTable <" + table.TableName + ">");

			// Reads one row from the table and uses it to test which columns the database already
			// has.
			var firstRow = GetFirstTableRow(table.TableName)?.Rows[0];
            if (firstRow != null)
            {
                var cols = table.NewRow().ItemArray.Length;
                for (var i = 0; i < cols; i++)
                {
                    var name = table.Columns[i].ColumnName;
                    try
                    {
                        // The DataRow indexer throws for an unknown column name, so landing in the
                        // catch means the column is missing.
                        var col = firstRow[name]; // Column exist?
                    }
                    catch (Exception)
                    {
                        var column = table.Columns[i];

                        var type = GetType(column.DataType, column.MaxLength);

                        var qry = "ALTER TABLE " + table.TableName + " ADD " + name + " " + type + ";";
                        ExecuteCommand(qry);

                        // Existing rows receive the default as a quoted text literal. A null
                        // DefaultValue gives ''.
                        qry = "UPDATE " + table.TableName + " SET " + name + "='" + column.DefaultValue?.ToString().Replace("'", "''") + "';";
                        ExecuteCommand(qry);
                    }
                }
            }
		}
        public int CheckTableExist(DataTable table, bool autoId, string indexColumn , List<string> constraints)
        {
            // Returns 1 when the table had to be created and 0 when it already existed.
            var retVal = 0;
            if (!TableExist(table))
            {
                CreateTable(table, autoId, indexColumn, constraints);
                retVal = 1;
            }
            else
            {
                if (TableChanged(table))
                    AlterTable(table);
            }
            return retVal;
        }

		public override bool TableExist(string name)
		{
		    // Check, if a table exist
			Trace("TableExist stop<" + name + "> check");
            var qry = "SELECT COUNT(RDB$RELATION_NAME) " +
			          "FROM RDB$RELATIONS " +
			          "WHERE RDB$RELATION_NAME = '" + name.ToUpperInvariant().Replace("'", "''") + "' " +
			          "AND RDB$VIEW_SOURCE IS NULL";
		    try
		    {
		        var dr = GetTableRow(qry);
		        if (dr != null)
		        {
		            Trace("TableExist <" + name + "> check");
		            // The count is greater than zero only when a table of that name exists. If no
		            // row comes back, false is returned below.
		            return Convert.ToInt32(dr[0]) > 0;
		        }
		    }
			catch (DbException ex)
			{
				throw new FLInterfaceException(ex.ToString(), qry, ex);
			}
			Trace("TableExist start<" + name + "> check");
			return false;
		}

		public override bool CheckConnection()
		{
			using (var conn = NewConnection())
			{
				try
				{
					// The connection is opened and closed by the using block. The method returns
					// true or throws; it never returns false.
					conn.Open();
				}
				catch (FbException ex)
				{
					throw new FLInterfaceException(ex.Message, ex);
				}
			}
			return true;
		}

        private bool CheckVersion()
        {
            var tbl = GetTableListSelect("SELECT rdb$get_context('SYSTEM', 'ENGINE_VERSION') as version from rdb$database");
            if (tbl.Rows.Count > 0)
            {
                var version = tbl.Rows[0][0].ToString();
                // Only the major part is used: "2.5.9" gives 2 and is rejected, while "3.0.10"
                // gives 3 and passes. A non-numeric first part makes Convert throw.
                var verNums = version.Split('.');
                if (verNums.Length > 0)
                {
                    var id = Convert.ToInt32(verNums[0]);
                    if (id < 3)
                    {
                        throw new FLInterfaceException("Es wird versucht mit einer Firebird 4 Version auf einen Firebird 2.5 Server zuzugreifen. Bitte Ändern Sie die Einstellung über die Zennelia Konfiguration - Datenbankverbindung");
                    }
                }                
            }
            return true;
        }

        public bool CheckUsable()
        {
            try
            {
                // CheckExist already calls CheckVersion, so the engine version is queried twice on
                // this path.
                CheckExist();
                return CheckVersion();
            }
            catch (FLInterfaceException)
            {
                throw;
            }
        }

		public override void CheckExist()
		{
			try
			{
				var server = ServerName.ToUpperInvariant();
				Trace("check, if Database exists  on : <"+server+">");

                // Without an alias, DbName is treated as a file path on the local file system.
                if (!UseAlias) 
				{
					var directory = Path.GetDirectoryName(DbName);

					if (!string.IsNullOrEmpty(directory))
					{
						try
						{
							if (!Directory.Exists(directory))
							{
								// Creates a missing parent directory before Firebird is asked to
								// create the file there.
								Directory.CreateDirectory(directory);
							}
						}
						catch (IOException ex)
						{
                            throw new FLInterfaceException("Unable to create Database file : " + directory + "\n", ex);
                        
						}
					}
					if (!File.Exists(DbName))
					{
						// Creates the database with page size 8192 and forced writes on, and never
						// overwrites an existing file.
						FbConnection.CreateDatabase(ConnectionString, 8192, true, false);
					}
				}
				else
				{
                    // With an alias there is no file to test, so the database is probed by
                    // querying its own RDB$DATABASE entry instead.
                    var tbl = GetTableListSelect("SELECT a.RDB$RELATION_NAME FROM   RDB$RELATIONS a WHERE RDB$RELATION_NAME='RDB$DATABASE'");
                    if (tbl == null || tbl.Rows.Count == 0)
                    {
                        FbConnection.CreateDatabase(ConnectionString, 8192, true, false);
                    }
				}
				// The engine version is read from the database, so only once it exists.
				CheckVersion();
			}
			catch (Exception ex)
			{
				Trace(ex.Message);
                throw new FLInterfaceException(
                    "Unable to access Database ! " + Environment.NewLine +
                    "Connection :<" + new FbConnectionStringBuilder(ConnectionString) { Password = "*****" } + ">" + Environment.NewLine +
                    "Error :<" + ex.Message + ">"
                    , ex);
            }
		}


		public override string ConnectionString 
		{
			get
			{
				// The connection string is rebuilt from the current base properties on every read,
				// always with the UTF8 charset.
				var db = DbName;
				return new FbConnectionStringBuilder
				{
					DataSource=ServerName, 
                    Database=db, 
                    UserID=UserName, 
                    Password=Password, 
                    Pooling = Pooling,
                    ServerType = FbServerType.Default,
					Charset = "UTF8",
					Port = Port
				}.ToString();
			}
		}

		public override void ExecuteCommand(IDbCommand cmd)
		{
			Trace("ExecuteCommand start<" + cmd + ">");
			try
			{

				// The command is disposed and the end trace written only on success. On failure
				// the original exception is rethrown unchanged.
				cmd.ExecuteNonQuery();
				cmd.Dispose();
			}
			catch (Exception ex) 
			{
				TraceException(ex, "ExecuteCommand");
				Trace("Exception <" + ex.Message + ">");
				throw;
			}
			Trace("ExecuteCommand end<" + cmd + ">");
		}

        public override bool ExecuteCommand(string cmdStr)
		{
			Trace("Begin ExecuteCommand <" + cmdStr + ">");
			var ret = false;
			using (var conn = NewConnection())
			{
				try
				{
					conn.Open();

                    using (var cmd = NewCommand(cmdStr, conn))
                    {
                        try
                        {
                            // The result is true only when at least one row was affected.
                            ret = (cmd.ExecuteNonQuery() > 0);
                        }
                        catch (FbException ex)
                        {
                            Console.WriteLine(ex);
                            throw;
                        }    
                    }
				}
				catch (Exception ex)
				{
					TraceException(ex, "ExecuteCommand");
					Trace("Exception <" + ex.Message + ">");
					throw new FLInterfaceException(ex.Message, cmdStr, ex);
				}
			}
			Trace("End ExecuteCommand");
			return ret;
		}

		public object ExecuteScalar(string cmdStr)
		{
			object obj;
			using (var conn = NewConnection())
			{
				try
				{
					conn.Open();
					using (var cmd = NewCommand(cmdStr, conn))
					{
						Trace("Begin ExecuteScalar <" + cmdStr + ">");
						// Returns the first column of the first row, or null when the query yields
						// no rows.
						obj = cmd.ExecuteScalar();
						Trace("End ExecuteScalar");
					}
				}
				catch (Exception ex)
				{
					throw new FLInterfaceException(ex.ToString());
				}
			}
			return obj;
		}

		public override bool ColumnExists(string tableName, string columnName)
		{
			// The join drops views (RDB$VIEW_BLR set) and system tables. Both names are
			// upper-cased to match how Firebird stores unquoted names.
			var qry = "select f.rdb$relation_name, f.rdb$field_name from rdb$relation_fields f join rdb$relations r on f.rdb$relation_name = r.rdb$relation_name and r.rdb$view_blr is null and (r.rdb$system_flag is null or r.rdb$system_flag = 0) WHERE f.rdb$relation_name='"+tableName.ToUpper().Replace("'", "''")+"' AND f.rdb$field_name = '"+columnName.ToUpper().Replace("'", "''")+"'";
            return GetTableRow(qry) != null;
        }

        public override int GetColumnSize(string tableName, string columnName)
        {
            // RDB$FIELD_SOURCE links the column to its domain, which holds RDB$CHARACTER_LENGTH.
            var qry = "select f.rdb$relation_name, f.rdb$field_name, fld.rdb$character_length as CHARACTER_MAXIMUM_LENGTH from rdb$relation_fields f join rdb$relations r on f.rdb$relation_name = r.rdb$relation_name and r.rdb$view_blr is null and (r.rdb$system_flag is null or r.rdb$system_flag = 0) join rdb$fields fld on fld.rdb$field_name = f.rdb$field_source WHERE f.rdb$relation_name='" + tableName.ToUpper().Replace("'", "''") + "' AND f.rdb$field_name = '" + columnName.ToUpper().Replace("'", "''") + "'";
            var row = GetTableRow(qry);
            // A missing column, or a non-character column with a null length, returns 0.
            if (row == null || row["CHARACTER_MAXIMUM_LENGTH"] is DBNull)
                return 0;
            else
                return Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
        }


        public override DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
		{
            return new FbDataAdapter(NewCommand(selStr, conn) as FbCommand);
		}

        public override IDbConnection NewConnection()
		{
			// Returns an unopened connection; the caller opens it and disposes it.
			return new FbConnection(ConnectionString);
		}
        public DbCommand NewCommand(string cmdStr, DbConnection conn)
        {
            return new FbCommand(cmdStr, conn as FbConnection);
        }


        public DbCommand NewCommand(string cmdStr, DbConnection conn, DbTransaction t)
		{
			return new FbCommand(cmdStr, conn as FbConnection, t as FbTransaction);
		}

        public DbParameter NewParameter(string parName, DbType t, int size, string srcColumn) // neuer Parameter
        {
            return new FbParameter {DbType = t, ParameterName =  parName,  Size = size,  SourceColumn = srcColumn};
        }


        public DbDataAdapter NewAdapter(DbCommand selCmd, DbCommand insCmd, DbCommand updCmd, DbCommand delCmd)
		{
			// Any command that is not an FbCommand becomes null through the "as" casts.
			return new FbDataAdapter
			{
				SelectCommand = selCmd as FbCommand,
				InsertCommand = insCmd as FbCommand,
				UpdateCommand = updCmd as FbCommand,
				DeleteCommand = delCmd as FbCommand
			};
		}

		public string ServerVersion
		{
			get
			{
                DataTable dt = GetTableListSelect("SELECT rdb$get_context('SYSTEM', 'ENGINE_VERSION') from rdb$database");
                if (dt != null && dt.Rows.Count > 0)
                    return dt.Rows[0][0].ToString();
                // Returns the raw engine version string, or null when the query returns no row.
                return null;
            }
        }

        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            // For example, size 100 on table T, column C gives "ALTER TABLE T ALTER COLUMN C TYPE
            // VARCHAR(100)".
            var qry = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " TYPE VARCHAR(" + size + ")";
            ExecuteCommand(qry);
        }
    }
}
