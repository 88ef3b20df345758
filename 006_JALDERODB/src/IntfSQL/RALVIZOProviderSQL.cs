/*
 * Adds SQL Server-style metadata checks and scalar queries on top of the provider base. The
 * existence checks look names up in information_schema with single quotes doubled. Each query
 * opens its own connection from NewConnection, so a subclass must supply working connection and
 * command factories before these methods can run.
 */
namespace JALDERO.DB.IntfSQL {
    using System;
    using System.Data;
    using System.Globalization;
    using System.Data.Common;
    using JALDERO.DB;
    using JALDERO.DB.Interface;
    using JALDERO.DB.IntfSQLBase;


    public class RALVIZOProviderSQL : RALVIZOProviderSQLBase {
        protected DateTimeFormatInfo MDateFormatterD;
        protected CultureInfo MCultureDE = new CultureInfo("de-DE", false);


        /// <summary>
        /// Built from a new en-GB culture with user overrides off, so its DateTimeFormat is
        /// writable and the pattern assignments in the constructor are allowed; a read-only format
        /// would throw on them.
        /// </summary>
        protected DateTimeFormatInfo MDateFormatterE = new CultureInfo("en-GB", false).DateTimeFormat;

        public RALVIZOProviderSQL(string prov, string dbName, string server, string username, string pw, bool useAlias) : 
            base(prov, dbName, server, username, pw, useAlias) {
            MDateFormatterD = MCultureDE.DateTimeFormat;


            MDateFormatterE.ShortDatePattern = "yyyy-MM-dd";
            MDateFormatterE.DateSeparator = "/";
            MDateFormatterE.ShortTimePattern = "HH-mm-ss";
        }

        /// <summary>
        /// True when information_schema.COLUMNS has at least one row for the table and column,
        /// because GetTableRow returns null for an empty result.
        /// </summary>
        public override bool ColumnExists(string tableName, string columnName) {
            var sqlStr = "SELECT * FROM information_schema.COLUMNS WHERE TABLE_NAME ='" +
                         QuoteLiteral(tableName) + "' AND COLUMN_NAME = '" + QuoteLiteral(columnName) + "'";
            var row = GetTableRow(sqlStr);
            return (row != null);
        }

        public override bool TableExist(string name) {
            // A null name gets its own message before the blank check; empty or whitespace-only
            // names are rejected next.
            if (name == null)
                    throw new FLInterfaceException("Database name may not be NULL");

            if (String.IsNullOrWhiteSpace(name))
                throw new FLInterfaceException($"Invalid table name '{name}'");

            bool result;
            using (var conn = NewConnection()) {
                var cmdText = "SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = '" +
                              QuoteLiteral(name) + "'";
                try {
                    conn.Open();
                    using (var cmd = conn.CreateCommand()) {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = cmdText;
                        // ExecuteScalar yields null when the query returns no row, so any match of
                        // SELECT 1 means the table exists.
                        result = (cmd.ExecuteScalar() != null);
                    }
                } catch (Exception ex) {
                    throw new FLInterfaceException("Exception executing '" + cmdText + "'" +
                        Environment.NewLine +
                        "The connection's current state is " + conn.State +
                        Environment.NewLine + ex);
                }
            }
            return (result);
        }       

        /// <summary>
        /// Opens a fresh connection, runs the text through NewCommand and returns the first column
        /// of the first row, or null when there are no rows. Any failure, including in Open,
        /// becomes an FLInterfaceException that carries the original exception text.
        /// </summary>
        public object ExecuteScalar(string cmdStr) {
            object result;
            using (var conn = NewConnection()) {
                try {
                    conn.Open();
                    var cmd = NewCommand(cmdStr, conn);
                    Trace("executeScalar <" + cmdStr + ">");
                    result = cmd.ExecuteScalar();
                } catch (Exception ex) {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
            return (result);
        }

        public string ServerVersion {
            get {
                return null;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal, e.g. O'Brien becomes
        /// O''Brien; null becomes an empty string.
        /// </summary>
        private static string QuoteLiteral(string value) {
            return (value ?? string.Empty).Replace("'", "''");
        }

    }
}
