using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using JALDERO.DB.Interface;

namespace JALDERO.DB.IntfSQLBase
{
    /// <summary>
    /// Base provider for SQL databases that keeps the server name and the CLR types for date,
    /// string, double and integer values; derived classes supply the connection, command and
    /// adapter factories that the shared methods here call.
    /// </summary>
    public class RALVIZOProviderSQLBase : RalvizoProvider
    {
        protected string MServer;

        /// <summary>
        /// Set in the constructor to DateTime, string, double and int.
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
        /// Returns null here, so CheckConnection on this class returns false.
        /// </summary>
        public virtual IDbConnection NewConnection() { return null; }

        protected virtual void Open(IDbConnection conn)
        {
            conn.Open();
        }

        /// <summary>
        /// Opens and closes a fresh connection as a probe; any exception gives false, and the using
        /// block disposes the connection either way.
        /// </summary>
        public virtual bool CheckConnection()
        {
            using (IDbConnection conn = NewConnection())
                try
                {
                    conn.Open();
                    conn.Close();
                }
                catch (Exception)
                {
                    return false;
                }
            return true;
        }

        public string ServerName { get { return MServer; } }

        public override bool ColumnExists(string tableName, string columnName) { return false; }
	  public override bool ExecuteCommand(string cmdStr) { return false; }
	  public virtual void ExecuteCommand(IDbCommand cmd) { }
        /// <summary>
        /// Takes the first row of the select result, or null when the result has no rows.
        /// </summary>
        public override DataRow GetTableRow(string sel)
        {
            DataTable table = GetTableListSelect(sel);
            return (table.Rows.Count > 0) ? table.Rows[0] : null;
        }

        public virtual string ConnectionString { get { return null; } }

        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn) { return null; }
        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn, IDbTransaction ta) { return null; }
        public virtual DbDataAdapter NewAdapter(string selStr, IDbConnection conn) { return null; }
        /// <summary>
        /// Deletes every row of the named table but keeps the table itself.
        /// </summary>
        public void RemoveTable(string name)
        {
            using (IDbConnection conn = NewConnection())
                try
                {
                    conn.Open();
                    try
                    {
                        using (DbCommand cmd = NewCommand("DELETE FROM " + name, conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The outer catch also catches this FLInterfaceException, so a command
                        // error comes out wrapped twice.
                        throw new FLInterfaceException(ex.ToString());
                    }

                    // Reached only on success; on failure the using block still disposes the
                    // connection.
                    conn.Close();
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
        }

        public virtual void Upgrade() { }
        public virtual void Commit() { }
        public virtual void Rollback() { }
        public virtual void TransactionStart(IDbConnection conn) { }
        public virtual void CheckExist() { }
        public override void Dispose() { }

        public bool TableExist(DataTable table)
        {
            return TableExist(table.TableName);
        }

        public virtual DataTable GetTableListSelect(string sel) { return null; }
        public virtual DataTable GetTableListSelect(string name, string sel, string constraint) { return null; }

        public virtual DataTable GetTableListSelect(string sel, string constraint, string order, int limit) { return null; }

        /// <summary>
        /// Compares the key column to its value as a quoted string with single quotes doubled, so
        /// O'Neil becomes 'O''Neil'. Returns true whatever ExecuteCommand reports.
        /// </summary>
        public virtual bool RemoveTableRow(DataRow row, DataTable table, string key)
        {
            string str = "DELETE FROM " + table.TableName + " WHERE " + key + " = '" + Convert.ToString(row[key]).Replace("'", "''") + "';";
            base.Trace(str);
            ExecuteCommand(str);
            return true;
        }

        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            // Sets the column to a Unicode string of the given length; a size of 50 gives
            // NVARCHAR(50).
            string str = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " NVARCHAR(" + size + ")";
            ExecuteCommand(str);
        }

        public override int GetColumnSize(string tableName, string columnName)
        {
            // Single quotes in both names are doubled, and a null name adds nothing to the string,
            // so the filter compares against an empty name.
            string str = "select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema.columns where table_name = '" + tableName?.Replace("'", "''") + "' AND COLUMN_NAME = '" + columnName?.Replace("'", "''") + "'";
            DataRow row = GetTableRow(str);
            // Returns 0 when no column matches or when the column has no character length.
            if (row == null || row["CHARACTER_MAXIMUM_LENGTH"] is DBNull) return 0;
            return Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
        }
    }
}
