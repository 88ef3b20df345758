/*
 * Holds the connection settings and the generic SQL helpers that concrete providers share. The
 * factory members NewConnection, NewCommand, NewAdapter, GetTableListSelect and ConnectionString
 * return null here, and a subclass overrides them. GetTableRow, GetColumnSize, RemoveTable and
 * CheckConnection call those members, so they rely on a subclass that supplies them. Values taken
 * from rows, and names compared in information_schema, have single quotes doubled; table and
 * column identifiers go into the SQL text as given.
 */
namespace JALDERO.DB.IntfSQLBase {
    using System;
    using System.Data;
    using System.Data.Common;
    using JALDERO.DB.Interface;


    public class RALVIZOProviderSQLBase : RalvizoProvider {

        protected string MServer;
        
        /// <summary>
        /// Reference types that subclasses compare a value's exact runtime type against when
        /// turning it into SQL text.
        /// </summary>
        protected Type MDateTimeType;
        protected Type MStringType;
        protected Type MDoubleType;
        protected Type MIntegerType;        

        public RALVIZOProviderSQLBase(string prov, string dbName, string server, string username, string pw, bool useAlias) : 
            base(prov, dbName, username, pw, useAlias) {
            MServer = server;
            MDateTimeType = typeof(DateTime);
            MStringType = typeof(string);
            MDoubleType = typeof(double);
            MIntegerType = typeof(int);
        }

        public virtual IDbConnection NewConnection() {
            return null;
        }

        protected virtual void Open(IDbConnection conn) {            
            conn.Open();            
        }

        /// <summary>
        /// Opens and closes a fresh connection as a probe. Any exception during Open or Close
        /// yields false, and the using block disposes the connection either way.
        /// </summary>
        public virtual bool CheckConnection() {
            using (var conn = NewConnection()) {
                try {
                    conn.Open();
                    conn.Close();
                } catch (Exception) {
                    return false;
                }
            }
            return (true);
        }

        public string ServerName {
            get {
                return MServer;
            }
        }

        public override bool ColumnExists(string tableName, string columnName) {
            return false;
        }

        public override bool ExecuteCommand(string cmdStr) {
            return false;
        }

        public virtual void ExecuteCommand(IDbCommand cmd) {
        }        

        /// <summary>
        /// Returns the first row of the query result, or null when the result has no rows.
        /// </summary>
        public override DataRow GetTableRow(string sel) {
            var tab = GetTableListSelect(sel);
            return tab.Rows.Count > 0 ? tab.Rows[0] : null;
        }

        public virtual string ConnectionString {
            get {
                return null;
            }
        }

        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn) {
            return null;
        }

        public virtual DbCommand NewCommand(string cmdStr, IDbConnection conn, IDbTransaction ta) {
            return null;
        }

        public virtual DbDataAdapter NewAdapter(string selStr, IDbConnection conn) {
            return null;
        }

        /// <summary>
        /// Empties the table with DELETE FROM and leaves its definition in place. A failure in the
        /// command is wrapped, then caught by the outer handler and wrapped again, so the message
        /// carries nested exception text.
        /// </summary>
        public void RemoveTable(string name) {
            using (var conn = NewConnection()) {
                try {
                    conn.Open();
                    try {
                        using (var cmd = NewCommand("DELETE FROM " + name, conn)) {
                            cmd.ExecuteNonQuery();
                        }
                    } catch (Exception ex) {
                        throw new FLInterfaceException(ex.ToString());                        
                    }
                    conn.Close();
                } catch (Exception ex) {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
        }

        public virtual void Upgrade() {
        }
       

        public virtual void Commit() {
        }

        public virtual void Rollback() {
        }

        public virtual void TransactionStart(IDbConnection conn) {
        }

        public virtual void CheckExist() {
        }

        public override void Dispose() {
        }

        /// <summary>
        /// Delegates by the DataTable's TableName, so the DataTable must carry the same name as the
        /// table in the database.
        /// </summary>
        public bool TableExist(DataTable table) {
            return TableExist(table.TableName);
        }

        public virtual DataTable GetTableListSelect(string sel) {            
            return null;
        }

        public virtual DataTable GetTableListSelect(string name, string sel, string constraint) {
            return null;
        }

        public virtual DataTable GetTableListSelect(string sel, string constraint, string order, int limit) {
            return (null);
        }

        /// <summary>
        /// Deletes by the row's key value compared as a quoted string, e.g. key Id with value 5
        /// gives DELETE FROM T WHERE Id = '5';. Returns true whatever ExecuteCommand reports.
        /// </summary>
        public virtual bool RemoveTableRow(DataRow row, DataTable table, string key) {
            var removeCmd = "DELETE FROM " + table.TableName + " WHERE " +
                                 key + " = '" + Convert.ToString(row[key]).Replace("'", "''") + "';";
            Trace(removeCmd);
            ExecuteCommand(removeCmd);
            return true;
        }

        /// <summary>
        /// Redefines the column as NVARCHAR of the given length, e.g. size 200 gives NVARCHAR(200).
        /// </summary>
        public override void SetColumnSize(string tableName, string columnName, int size) {
            var sqlStr = "ALTER TABLE " + tableName + " ALTER COLUMN " + columnName + " NVARCHAR(" + size + ")";
            ExecuteCommand(sqlStr);
        }

        public override int GetColumnSize(string tableName, string columnName) {
            var sel = "select COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH from information_schema.columns where table_name = '" +
                      (tableName ?? string.Empty).Replace("'", "''") + "' AND COLUMN_NAME = '" +
                      (columnName ?? string.Empty).Replace("'", "''") + "'";
            var row = GetTableRow(sel);
            // CHARACTER_MAXIMUM_LENGTH is NULL in information_schema for non-character columns, so
            // those columns and columns that are not found both give 0.
            return row == null || row["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
        }

    }
}
