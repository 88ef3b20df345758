/*
 * Provides the base for SQL providers: the server name, type tokens and default members that
 * derived providers override. The defaults return null or false, or do nothing. Shared helpers
 * such as GetTableRow, RemoveTable, RemoveTableRow and GetColumnSize are built only on the
 * overridable NewConnection, NewCommand, GetTableListSelect and ExecuteCommand. Each helper
 * therefore works only once a derived class supplies real versions of those members.
 */
using System;
using System.Data;
using System.Data.Common;
using JALDERO.DB.Interface;

namespace JALDERO.DB.IntfSQLBase
{
    public class RALVIZOProviderSQLBase : RalvizoProvider
    {
        protected string MServer;
        /// <summary>
        /// Derived code compares value types against these fields, for example in Format.
        /// </summary>
        protected Type MDateTimeType;
        protected Type MStringType;
        protected Type MDoubleType;
        protected Type MIntegerType;

        public RALVIZOProviderSQLBase(string prov, string dbName, string server, string username, string pw, bool useAlias)
            : base(prov, dbName, username, pw, useAlias)
        {
            MServer = server;
            MDateTimeType = typeof (DateTime);
            MStringType = typeof (string);
            MDoubleType = typeof (double);
            MIntegerType = typeof (int);
        }

        #region Prototype members

        /// <summary>
        /// With this default, CheckConnection returns false because Open fails on null inside its
        /// try block, and RemoveTable throws FLInterfaceException.
        /// </summary>
        public virtual IDbConnection NewConnection()
        {
            return null;
        }

        protected virtual void Open(IDbConnection conn)
        {
            conn.Open();
        }

        /// <summary>
        /// Opens and then closes a connection. Any exception, including one from Open, gives false.
        /// </summary>
        public virtual bool CheckConnection()
        {
            using (IDbConnection conn = NewConnection())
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

        public string ServerName
        {
            get { return MServer; }
        }

        public override bool ColumnExists(string tableName, string columnName)
        {
            return false;
        }

        public override bool ExecuteCommand(string cmdStr)
        {
            return false;
        }

        public virtual void ExecuteCommand(IDbCommand cmd)
        {
        }

        /// <summary>
        /// Needs an override of GetTableListSelect(string): with the default null result, reading
        /// Rows throws.
        /// </summary>
        public override DataRow GetTableRow(string sel)
        {
            DataTable t = GetTableListSelect(sel);
            if (t.Rows.Count > 0)
                return t.Rows[0];
            return null;
        }

        public virtual string ConnectionString
        {
            get { return null; }
        }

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
        /// Deletes every row but keeps the table. The outer catch also catches the inner
        /// FLInterfaceException, so a command failure comes out wrapped twice.
        /// </summary>
        public void RemoveTable(string name)
        {
            using (IDbConnection conn = NewConnection())
            {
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
                    catch (Exception er)
                    {
                        throw new FLInterfaceException(er.ToString());
                    }
                    conn.Close();
                }
                catch (Exception er)
                {
                    throw new FLInterfaceException(er.ToString());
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

        public override void Dispose()
        {
        }

        #endregion

        #region Overridden methods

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

        /// <summary>
        /// Quotes the key value as a literal by doubling single quotes: O'Neil becomes 'O''Neil'. A
        /// DBNull key gives ''. The method returns true unless ExecuteCommand throws.
        /// </summary>
        public virtual bool RemoveTableRow(DataRow row, DataTable table, string key)
        {
            var cmd = "DELETE FROM " + table.TableName + " WHERE " + key + " = '" + (row[key]?.ToString() ?? "").Replace("'", "''") + "';";
            Trace(cmd);
            ExecuteCommand(cmd);
            return true;
        }

        /// <summary>
        /// Uses ALTER COLUMN … NVARCHAR syntax; the MySQL provider replaces this with its own
        /// CHANGE COLUMN form.
        /// </summary>
        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            string cmd = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " NVARCHAR(" + size + ")";
            ExecuteCommand(cmd);
        }

        /// <summary>
        /// Returns 0 when no matching column is found or its CHARACTER_MAXIMUM_LENGTH is DBNull, as
        /// it is for non-character types. Otherwise it converts that length to an int.
        /// </summary>
        public override int GetColumnSize(string tableName, string columnName)
        {
            var cmd = "select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema.columns where table_name = '" + tableName +
                         "' AND COLUMN_NAME = '" + columnName + "'";
            DataRow r = GetTableRow(cmd);
            if (r == null || r["CHARACTER_MAXIMUM_LENGTH"] is DBNull)
                return 0;
            return Convert.ToInt32(r["CHARACTER_MAXIMUM_LENGTH"]);
        }

        #endregion
    }
}
