/*
 * Adds the members shared by SQL providers: culture-specific date formatters, table and column
 * existence checks that query information_schema with escaped literals, and a one-off scalar
 * query. Each check either opens its own connection through the subclass's NewConnection or goes
 * through GetTableRow.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using JALDERO.DB.Interface;
using JALDERO.DB.IntfSQLBase;

namespace JALDERO.DB.IntfSQL
{
    public class RALVIZOProviderSQL : RALVIZOProviderSQLBase
    {
        /// <summary>
        /// Set in the constructor to the German culture's date formats; Format in the SQL Server
        /// provider writes dates with it.
        /// </summary>
        protected DateTimeFormatInfo MDateFormatterD;
        /// <summary>
        /// Built with useUserOverride false so the machine's regional settings cannot change its
        /// formats.
        /// </summary>
        protected CultureInfo MCultureDE = new CultureInfo("de-DE", false);
        protected DateTimeFormatInfo MDateFormatterE = new CultureInfo("en-GB", false).DateTimeFormat;

        public RALVIZOProviderSQL(string prov, string dbName, string server, string username, string pw, bool useAlias)
            : base(prov, dbName, server, username, pw, useAlias)
        {
            MDateFormatterD = MCultureDE.DateTimeFormat;

            // Changing these patterns works because a culture created with new CultureInfo is not
            // read-only.
            MDateFormatterE.ShortDatePattern = "yyyy-MM-dd";
            MDateFormatterE.DateSeparator = "/";
            MDateFormatterE.ShortTimePattern = "HH-mm-ss";
        }

        public override bool ColumnExists(string tableName, string columnName)
        {
            var q = "SELECT * FROM information_schema.COLUMNS WHERE TABLE_NAME ='" + EscapeLiteral(tableName) + "' AND COLUMN_NAME = '" + EscapeLiteral(columnName) + "'";

            // GetTableRow is virtual, so the subclass's query method runs; any returned row means
            // the column exists.
            return GetTableRow(q) != null;

        }

        public override bool TableExist(string name)
        {
            // Null and blank names are rejected with separate messages before any connection is
            // opened.
            if (name == null) throw new FLInterfaceException("Database name may not be NULL");
            if (string.IsNullOrWhiteSpace(name)) throw new FLInterfaceException("Invalid table name '" + name + "'");

            bool result;

            using (var conn = NewConnection())
            {
                string command = "SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = '" + EscapeLiteral(name) + "'";
                try
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {       
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = command;
                        // ExecuteScalar yields null when the query returns no rows, so a missing
                        // table gives false.
                        result = cmd.ExecuteScalar() != null;
                    }
                }
                catch (Exception e)
                {
                    // The message includes the query and the connection's state at the moment of
                    // failure.
                    throw new FLInterfaceException("Exception executing '" + command + "'" + Environment.NewLine +
                                "The connection's current state is " + conn.State + Environment.NewLine +
                                e?.ToString());
                }
            }


            return result;
        }

        public object ExecuteScalar(string cmdStr)
        {
            object result;
            using (var connection = NewConnection())
            {
                try
                {
                    connection.Open();
                    var cmd = NewCommand(cmdStr, connection);
                    Trace("executeScalar <" + cmdStr + ">");
                    // Returns the first column of the first row, or null when there are no rows.
                    result = cmd.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    throw new FLInterfaceException(ex.ToString());
                }
            }
            return result;
        }

        public String ServerVersion => null;
    }
}
