/*
 * Base SQL provider that holds the server name and common CLR type handles, with virtual defaults
 * that do nothing or return null until a concrete provider overrides them. Its working methods,
 * such as RemoveTable, RemoveTableRow, CheckConnection and the column-size helpers, combine SQL
 * text with those virtual hooks (NewConnection, NewCommand, GetTableListSelect, ExecuteCommand),
 * so their results depend on the subclass supplying the hooks.
 */
using System;
using System.Data;
using System.Data.Common;
using JALDERO.DB.Interface;

namespace JALDERO.DB.IntfSQLBase
{
    public class RALVIZOProviderSQLBase : RalvizoProvider
    {
        /// <summary>
        /// Server host name taken by the constructor and exposed as ServerName for building
        /// connection strings.
        /// </summary>
        protected string MServer;
        /// <summary>
        /// Type handles compared against values' runtime types when literals are formatted.
        /// </summary>
        protected Type MDateTimeType;
        protected Type MStringType;
        protected Type MDoubleType;
        protected Type MIntegerType;

        public RALVIZOProviderSQLBase(string prov, string dbName, string server, string username, string pw, bool useAlias)
        : base(prov, dbName, username, pw, useAlias)
        {
            MServer = server;
            MDateTimeType = typeof(DateTime);
            MStringType = typeof(string);
            MDoubleType = typeof(double);
            MIntegerType = typeof(int);
        }

        /// <summary>
        /// Fits a value into a single-quoted SQL literal by doubling quotes; e.g. a'b becomes a''b.
        /// A null value gives null, which string concatenation treats as empty, producing ''.
        /// </summary>
        protected static string EscapeLiteral(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        public virtual IDbConnection NewConnection()
        {
            return null;
        }

        protected virtual void Open(IDbConnection conn)
        {
            conn.Open();
        }

        /// <summary>
        /// Opens and closes a fresh connection and reports false on any exception; without an
        /// overriding NewConnection the connection is null, Open throws, and the result is also
        /// false.
        /// </summary>
        public virtual bool CheckConnection()
        {
            using(var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    conn.Close();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        public string ServerName => MServer;

        // tool methods
        public override bool ColumnExists(string tableName, string columnName)
        {
            return false;
        }

        // IFLDBProvider
        public override bool ExecuteCommand(string cmdStr)
        {
            // The base default runs nothing; calls made through a RalvizoProvider cast still reach
            // the subclass override.
            return false;
        }

        public virtual void ExecuteCommand(IDbCommand cmd)
        {
        }

        public override DataRow GetTableRow(string sel)
        {
            var T = GetTableListSelect(sel);
            return T.Rows.Count > 0 ? T.Rows[0] : null;
        }

        public virtual string ConnectionString => null;

        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return null;
        }

        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn, IDbTransaction ta)
        {
            return null;
        }

        public virtual DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return null;
        }

        /// <summary>
        /// DELETE FROM removes all rows but keeps the table and its definition; a command failure
        /// is wrapped twice, once by each handler.
        /// </summary>
        public void RemoveTable(string name)
        {
            using (var conn = NewConnection())
            {
                try
                {
                    conn.Open();
                    string selStr = "DELETE FROM " + name;
                    try
                    {
                        using (var cmd = NewCommand(selStr, conn))
                            cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        throw new FLInterfaceException(e.ToString());
                    }
                    conn.Close();
                }
                catch (Exception e)
                {
                    throw new FLInterfaceException(e.ToString());
                }
            }
        }

        public virtual void Upgrade()
        {
        }

        public virtual void Commit()
        {
        }

        public virtual void Rollback()
        {
        }

        public virtual void TransactionStart(IDbConnection conn)
        {
        }

        public virtual void CheckExist()
        {
        }

        public override void Dispose() { }

        /// <summary>
        /// Delegates to the name-based check, so the DataTable's TableName must be set.
        /// </summary>
        public bool TableExist(DataTable table)
        {
            return TableExist(table.TableName);
        }

        public virtual DataTable GetTableListSelect(string sel)
        {
            return null;
        }

        public virtual DataTable GetTableListSelect(string name, string sel, string constraint)
        {
            return null;
        }

        public virtual DataTable GetTableListSelect(string sel, string constraint, string order, int limit)
        {
            return null;
        }

        public virtual bool RemoveTableRow(DataRow row, DataTable table, string key)
        {
            // Deletes rows whose key column equals this row's key value, quoted and escaped; e.g.
            // key Code with value x'1 gives "DELETE FROM T WHERE Code = 'x''1';". The result is
            // true whenever ExecuteCommand does not throw.
            var command = "DELETE FROM " + table.TableName + " WHERE " + key + " = '" + EscapeLiteral(row[key]) + "';";
            Trace(command);
            ((RalvizoProvider) this).ExecuteCommand(command);
            return true;
        }

        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            // Changes the column to Unicode text of the given length; e.g. size 100 gives
            // NVARCHAR(100).
            string command = @"ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " NVARCHAR(" + size + ")";
            ((RalvizoProvider)this).ExecuteCommand(command);
        }

        public override int GetColumnSize(string tableName, string columnName)
        {
            // Reads the character length from information_schema; the result is 0 when no such
            // column exists or its length is NULL, as it is for numeric columns.
            string command = @"select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema.columns where table_name = '" + EscapeLiteral(tableName) + "' AND COLUMN_NAME = '" + EscapeLiteral(columnName) + "'";
            var row = GetTableRow(command);
            return row == null || row["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
        }
    }
}
