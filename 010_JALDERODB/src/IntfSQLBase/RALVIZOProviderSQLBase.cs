/*
 * Base SQL provider that stores the server name and the common CLR types, and supplies virtual
 * members that return null, false or do nothing until a database-specific subclass overrides them.
 * RemoveTable, RemoveTableRow, SetColumnSize and GetColumnSize build SQL text and run it through
 * the virtual NewConnection, NewCommand, ExecuteCommand and GetTableRow, so what they do depends
 * on the subclass. Dispose calls DisposeConnections, which is empty here.
 */
using JALDERO.DB.Interface;
using System;
using System.Data;
using System.Data.Common;

namespace JALDERO.DB.IntfSQLBase
{
    public class RALVIZOProviderSQLBase : RalvizoProvider
    {
        protected string MServer;
        /// <summary>
        /// Subclasses compare column types against these fields, as the MySQL Format does for
        /// DateTime and string.
        /// </summary>
        protected Type MDateTimeType;
        protected Type MStringType;
        protected Type MDoubleType;
        protected Type MIntegerType;

        public RALVIZOProviderSQLBase(string prov, string dbName, string server, string username, string pw, bool useAlias) :
            base(prov, dbName, username, pw, useAlias)
        {
            MServer = server;
            MDateTimeType = typeof(DateTime);
            MStringType = typeof(String);
            MDoubleType = typeof(double);
            MIntegerType = typeof(int);
        }

        public virtual DbConnection NewConnection()
        {
            return null;
        }

        protected virtual void Open(DbConnection conn)
        {
            conn.Open();
        }

        /// <summary>
        /// Returns true only when opening succeeds; with the base NewConnection returning null,
        /// Open throws and the result is false.
        /// </summary>
        public virtual bool CheckConnection()
        {
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    Open(conn);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        public void DisposeConnections()
        {
        }

        public string ServerName => MServer;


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

        public override DataRow GetTableRow(string sel)
        {
            return null;
        }

        public virtual string ConnectionString => null;


        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn)
        {
            return null;
        }

        public virtual DbDataAdapter NewAdapter(string selStr, IDbConnection conn)
        {
            return null;
        }

        /// <summary>
        /// DELETE FROM removes every row but keeps the table itself.
        /// </summary>
        public void RemoveTable(string name)
        {
            using (DbConnection conn = NewConnection())
            {
                try
                {
                    Open(conn);
                    using (DbCommand cmd = NewCommand("DELETE FROM " + name, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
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
            DisposeConnections();
        }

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
            // Quotes in the key value are doubled, so a value O'B gives DELETE FROM T WHERE Code =
            // 'O''B';. The method returns true regardless of what ExecuteCommand reports.
            string cmd = "DELETE FROM " + table.TableName + " WHERE " + key + " = '" + Convert.ToString(row[key]).Replace("'", "''") + "';";
            Trace(cmd);
            ExecuteCommand(cmd);
            return true;
        }

        public override void SetColumnSize(string tableName, string columnName, int size)
        {
            // Uses ALTER COLUMN with NVARCHAR; the MySQL subclass replaces this with CHANGE
            // COLUMN.
            string cmdStr = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " NVARCHAR(" + size + ")";
            ExecuteCommand(cmdStr);
        }

        /// <summary>
        /// Returns 0 when no matching column exists. The lookup is not limited to one schema, so a
        /// table with the same name in another database can supply the row. A NULL maximum length,
        /// as on non-character columns, also returns 0.
        /// </summary>
        public override int GetColumnSize(string tableName, string columnName)
        {
            // Quotes in both names are doubled, and a null name becomes an empty string in the
            // concatenation, which matches no column.
            string cmdStr = @"select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema.columns where table_name = '" + tableName?.Replace("'", "''") + @"' AND COLUMN_NAME = '" + columnName?.Replace("'", "''") + "'";
            var table = GetTableRow(cmdStr);
            if (table == null)
                return 0;
            return table["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(table["CHARACTER_MAXIMUM_LENGTH"]);
        }
    }
}
